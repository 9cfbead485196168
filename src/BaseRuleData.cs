/*
 * Base for rule result data: flags and values marking success, finishing, pausing with a duration
 * and continuation, plus a typed deep copy and a JSON text form.
 */
using Core.Shared.Helpers;
using Newtonsoft.Json;

namespace Core.Shared
{
    public abstract class BaseRuleData
    {
        public T DeepCopy<T>()
        {
            // The cast throws InvalidCastException when this instance is not a T.
            return DeepCopyHelper.DeepCopy((T)(object)this, default);
        }
        
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });
        }

        public bool Success { get; set; }
        public bool FinishProcess { get; set; }
        public bool PauseProcess { get; set; }
        public string CustomId { get; set; } = default!;

        public string ContinueRuleWith { get; set; } = default!;

        public int PauseDuration { get; set; }
    }
}
