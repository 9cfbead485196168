using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Shared.Converters;
using Newtonsoft.Json;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using System.Text.Json.Serialization;


namespace Core.Shared
{
    #region Dontusethis

    public class RulesPipelineState : ISharedContextEntity, Interfaces.ITimeStampedEntity
    {
        public RulesPipelineState() {}

        [StringLength(100)]
        public string TraceId { get; set; } = Guid.NewGuid().ToString();

        public long Id { get; set; }

        /// <summary>
        /// This property is used as business id or custom id which has means in business perspective.
        /// </summary>
        [StringLength(50)]
        public string? CustomId { get; set; }
        
        /// <summary>
        /// This property is used as trigger or orchestration command name in external orchestration system (Redis/Hangfire) direction.
        /// </summary>
        [StringLength(250)]
        public string? TriggerBy { get; set; } = default!;
            
        /// <summary>
        /// This property is used as last processed rule name. Upcoming pipeline will run with this label if exist as next.
        /// </summary>
        [StringLength(500)]
        public string? LastProcessedRule { get; set; } = default!;
            
        /// <summary>
        /// This property is used as current rule name which is passed.
        /// </summary>
        [StringLength(500)]
        public string? LastProcessingRule { get; set; } = default!;
            
        /// <summary>
        /// This property is used to store all rules related backend data 1:input, 2:output.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(EnumNewtonSoftDictionaryConverter<RulesPipelineStateTypes, object>))]
        [System.Text.Json.Serialization.JsonConverter(typeof(EnumDictionaryConverter<RulesPipelineStateTypes, object>))]
        public Dictionary<RulesPipelineStateTypes, object>? ExtendedData { get; set; } = new Dictionary<RulesPipelineStateTypes, object>();

   
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Sonraki servislerde burasi guncellenebilir.
        /// </summary>
        public DateTime? UpdatedOn { get; set; } = default;

        public T? GetPipelineOutputData<T>() where T : BaseRuleData , new()
        {
            // Returns a fresh T when there is no Output entry, and null when ExtendedData itself
            // is null despite the null-forgiving operator.
            return ExtendedData?.GetSafeValueOrDefault<T,RulesPipelineStateTypes>(RulesPipelineStateTypes.Output,new T())!;
        }
        
        public T? GetPipelineInputData<T>() where T : BaseRuleData , new()
        {
            // Same as above for the Input entry: a new T when missing, null when ExtendedData is
            // null.
            return ExtendedData?.GetSafeValueOrDefault<T,RulesPipelineStateTypes>(RulesPipelineStateTypes.Input,new T())!;
        }
        
    }

    #endregion
}
