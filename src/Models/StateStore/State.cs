/*
 * Holds one keyed state entry: a generated identifier, UTC creation and optional expiry times, the
 * hosting environment name, flags for data presence, TTL use and error, and a data source. Field
 * initializers run before either constructor body, so both constructors get the creation time and
 * environment value.
 */
using System;
using Core.Shared.Enums;
using Core.Shared.Interfaces;

namespace Core.Shared.Models.StateStore
{
    public record State : IState
    {
        public const string StoreName = "zenritor-statestore";

        private readonly Guid stateId;

        private DateTime creationDateUtc = DateTime.UtcNow;

        private DateTime? expireDateUtc = null;

        /// <summary>
        /// Read once per instance; the ! only silences the compiler, so the value is null when the
        /// variable is unset.
        /// </summary>
        private string environmentValue = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT")!;

        private string? key;

        private bool hasData = false;

        private bool useExpireDateAsTTL = false;

        private bool isError = false;

        private DataSourceType dataSource;

        public State(string key)
        {
            stateId = Guid.NewGuid();

            Key = key;
        }

        /// <summary>
        /// Derived records use this to set expiry and the TTL flag up front; the public constructor
        /// leaves them null and false.
        /// </summary>
        protected State(string key, DateTime? expireDateUtc = null, bool useExpireDateAsTTL = false)
        {
            stateId            = Guid.NewGuid();
            Key                = key;
            ExpireDateUtc      = expireDateUtc;
            UseExpireDateAsTTL = useExpireDateAsTTL;
        }

        /// <summary>
        /// Has no setter, so the Guid assigned in the constructor stays fixed.
        /// </summary>
        public Guid         StateId       => stateId;
        public DateTime     CreationDateUtc {get=>creationDateUtc; set=>creationDateUtc=value;}
        public DateTime?    ExpireDateUtc {get=>expireDateUtc; set=>expireDateUtc=value;}
        public string?      EnvironmentValue {get=>environmentValue; protected set=>environmentValue=value!;}
        public string?      Key {get=>key; set=>key=value;}
        public bool         HasData { get=>hasData; set=>hasData=value;}
        public bool         UseExpireDateAsTTL { get=>useExpireDateAsTTL; set=>useExpireDateAsTTL=value;}
        public bool         IsError { get=>isError; set=>isError=value;}
        public DataSourceType   DataSource {get=>dataSource; set=>dataSource=value;}
    }
}
