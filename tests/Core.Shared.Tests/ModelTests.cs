/*
 * Unit tests of the shared models, exceptions, converters and helpers, checked against concrete
 * values. They cover ErrorResult JSON, exception DTOs, permissions and credential claims,
 * reflection and EF Core entry converters for both System.Text.Json and Newtonsoft, date and GUID
 * handling, property copying, pagination over specifications, settings records, string, regex and
 * dictionary helpers, and logging extensions. Small nested types give the converters and
 * specifications something to work on. A DispatchProxy repository and a capturing ILogger stand in
 * for infrastructure.
 */
using System.Net;
using System.Reflection;
using System.Security.Claims;
using System.Text.Json;
using Ardalis.Specification;
using Core.Shared.API;
using Core.Shared.Authorization;
using Core.Shared.Configuration;
using Core.Shared.Converters;
using Core.Shared.Converters.Json;
using Core.Shared.Enums;
using Core.Shared.Exceptions;
using Core.Shared.Extensions;
using Core.Shared.Helpers;
using Core.Shared.Models;
using Core.Shared.Models.SecretStore;
using Core.Shared.Models.ServiceDiscovery;
using Core.Shared.Models.StateStore;
using Core.Shared.Models.StateStore.StateStoreRecords;
using Core.Shared.Settings;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Core.Shared.Tests;

public class ModelTests
{
    /// <summary>
    /// Has one member of each kind the reflection converters round-trip: a field, a parameterless
    /// constructor, a property, and a method with a parameter.
    /// </summary>
    public class Sample
    {
        public int Field;

        public Sample()
        {
        }

        public string Prop { get; set; } = "";

        public void Run(int count)
        {
        }
    }

    [Fact]
    public void ErrorResult_builds_fluently_serializes_with_its_json_names_and_deserializes_safely()
    {
        // Each setter returns the result so the calls chain; the later SetMessage and SetCode
        // replace the constructor's code and message.
        var result = new ErrorResult("NOT_FOUND", "missing", ["a"]).SetStatusCode(404).SetTraceId("t1").SetSource("svc")
            .SetSupportMessage("call us").SetExceptionMessage("boom").SetRequest(new { id = 1 }).SetMessage("gone").SetCode("GONE");
        var json = JsonConvert.SerializeObject(result);

        // The exact string fixes property order and names. status is left out when not set, and
        // error is written as null.
        Assert.Equal("{\"code\":\"GONE\",\"message\":\"gone\",\"statusCode\":404,\"errorMessages\":[\"a\"],\"source\":\"svc\",\"exceptionMessage\":\"boom\",\"supportMessage\":\"call us\",\"traceId\":\"t1\",\"error\":null,\"request\":{\"id\":1}}", json);
        var read = ErrorResult.Deserialize(json);
        Assert.Equal(("GONE", "gone", 404, "t1"), (read.Code, read.Message, read.StatusCode, read.TraceId));
        // Blank or broken JSON gives an empty ErrorResult instead of an exception.
        Assert.Equal((null, 0), (ErrorResult.Deserialize("  ").Code, ErrorResult.Deserialize("{bad").StatusCode));
        Assert.Contains("\"status\":\"failed\"", JsonConvert.SerializeObject(new ErrorResult("C", "m").SetStatus("failed")));
        // An empty status is dropped just as an unset one is.
        Assert.DoesNotContain("status\"", JsonConvert.SerializeObject(new ErrorResult("C", "m").SetStatus("")));
    }

    [Fact]
    public void Exceptions_map_to_dtos_and_json_with_their_inner_chain()
    {
        var error = new InvalidOperationException("outer", new ArgumentException("middle", new FormatException("inner")));

        // maxDepth 1 keeps one inner level, so middle is there and inner is cut off.
        var dto = error.ToDto(maxDepth: 1);
        Assert.Equal(("outer", "System.InvalidOperationException", "middle", null), (dto.Message, dto.Type, dto.Inner!.Message, dto.Inner.Inner));
        // The rebuilt outer levels have their short type name prefixed to the message, while the
        // innermost keeps its bare message and its real type.
        var back = error.ToDto().FromDto();
        Assert.Equal(("InvalidOperationException: outer", "ArgumentException: middle", "inner"), (back.Message, back.InnerException!.Message, back.InnerException.InnerException!.Message));
        Assert.IsType<FormatException>(back.InnerException.InnerException);
        // An unknown type name falls back to ApplicationException, and the DTO's source is kept in
        // Data under Source.
        Assert.IsType<ApplicationException>(new ExceptionDto("m", "No.Such.Type", "src", "trace").FromDto());
        Assert.Equal("src", new ExceptionDto("m", "No.Such.Type", "src", "trace").FromDto().Data["Source"]);

        // The nested output, and its inner exception, each carry their own actorException.
        var actor = JsonConvert.DeserializeObject<ActorErrorResult>("{\"errorCode\":\"E1\",\"message\":\"m\",\"output\":{\"message\":\"om\",\"actorException\":{\"Message\":\"x\",\"Type\":\"T\"},\"innerException\":{\"actorException\":{\"Message\":\"y\",\"Type\":\"U\"}}}}")!;
        Assert.Equal(("E1", "om", "x", "y"), (actor.ErrorCode, actor.Output!.Message, actor.Output.ActorException!.Message, actor.Output.InnerException!.ActorException!.Message));

        // InnerException is written as a string here, so only containment of middle is checked.
        var asJson = JsonDocument.Parse(error.ExceptionToJson()).RootElement;
        Assert.Equal(("outer", "System.InvalidOperationException"), (asJson.GetProperty("Message").GetString(), asJson.GetProperty("FullName").GetString()));
        Assert.Contains("middle", asJson.GetProperty("InnerException").GetString());
        Assert.Contains("inner", JsonConvert.SerializeObject(error.ToObject()));

        // The converter writes under actorException with camelCase keys and nests inner objects;
        // reading back throws NotSupportedException.
        var options = new JsonSerializerOptions { Converters = { new ExceptionConverter() } };
        var written = JsonDocument.Parse(JsonSerializer.Serialize<Exception>(error, options)).RootElement.GetProperty("actorException");
        Assert.Equal(("outer", "inner"), (written.GetProperty("message").GetString(), written.GetProperty("inner").GetProperty("inner").GetProperty("message").GetString()));
        Assert.Throws<NotSupportedException>(() => JsonSerializer.Deserialize<Exception>("{}", options));
    }

    [Fact]
    public void Typed_exceptions_carry_their_codes_and_status_codes()
    {
        // Built from HttpVersionNotSupported, the exception uses the enum name as code and message
        // but reports BadRequest.
        Assert.Equal(("HttpVersionNotSupported", "HttpVersionNotSupported", HttpStatusCode.BadRequest),
            (new ErrorResultException(HttpStatusCode.HttpVersionNotSupported).Code, new ErrorResultException(HttpStatusCode.HttpVersionNotSupported).ErrorResult.Message, new ErrorResultException(HttpStatusCode.HttpVersionNotSupported).StatusCode));
        var fromResult = new ErrorResultException(new ErrorResult("E", "m", ["x"]));
        // From an ErrorResult with no status code it reports BadRequest; after SetStatusCode(409)
        // it reports Conflict.
        Assert.Equal(("E", HttpStatusCode.BadRequest, "x"), (fromResult.Code, fromResult.StatusCode, fromResult.ErrorMessages!.Single()));
        Assert.Equal(HttpStatusCode.Conflict, new ErrorResultException(new ErrorResult("E", "m").SetStatusCode(409)).StatusCode);
        // Codes are prefixed with EXT_, and the message-only constructor reports
        // ServiceUnavailable.
        Assert.Equal(("EXT_GatewayTimeout", "late", HttpStatusCode.ServiceUnavailable), (new ExternalServiceException(HttpStatusCode.GatewayTimeout, "late").Code, new ExternalServiceException(HttpStatusCode.GatewayTimeout, "late").Message, new ExternalServiceException("x").StatusCode));
        Assert.Equal("EXTERNAL_SERVICE_ERROR", new ExternalServiceException("x").Code);
        Assert.Equal(("NOT_FOUND", HttpStatusCode.NotFound), (new NotFoundException("n").Code, new NotFoundException("n").StatusCode));
        Assert.Equal(("CORE_EXCEPTION", HttpStatusCode.BadRequest), (new CoreException("c").Code, new CoreException("c").StatusCode));
        Assert.Equal(HttpStatusCode.OK, new OkStatusCodeException("C", "m").StatusCode);
        // Message comes back wrapped in double quotes.
        Assert.Equal(("\"quoted\"", 418), (new ForaException("quoted", 418).Message, new ForaException("quoted", 418).StatusCode));
        Assert.False(new BusinessException("b").CaptureException2Apm);
        // The flag is false by default, and CaptureToApm returns the exception with it set.
        Assert.True(new BusinessException("b").CaptureToApm().CaptureException2Apm);
        // A null error list becomes an empty one.
        Assert.Empty(CustomException.WithErrors("C", "m", null!).ErrorMessages!);
    }

    [Fact]
    public void Permissions_roles_credentials_and_policy_strings()
    {
        // Basic holds a single permission; Admin has no root permissions, Root has only root ones,
        // and their counts add up to All.
        Assert.Equal(["Permissions.Allowances.View"], AppPermissions.Basic.Select(p => p.Name));
        Assert.DoesNotContain(AppPermissions.Admin, p => p.IsRoot);
        Assert.All(AppPermissions.Root, p => Assert.True(p.IsRoot));
        Assert.Equal(AppPermissions.All.Count, AppPermissions.Admin.Count + AppPermissions.Root.Count);
        Assert.Equal("Update State Store", AppPermissions.All.Single(p => p.Name == "Permissions.StateStore.Update").Description);
        Assert.Equal("Update Secret Store", AppPermissions.All.Single(p => p.Name == "Permissions.SecretStore.Update").Description);
        // Default role names match case-sensitively.
        Assert.Equal((true, false), (AppRoles.IsDefault("Admin"), AppRoles.IsDefault("admin")));

        // Claim values take the form resource###operations, and the resource matches
        // case-insensitively.
        Claim[] claims = [new("credentials", "Payments###read,write"), new("CREDENTIALS", "payments###delete"), new("other", "reports###read")];
        // Asking for several operations passes when all of them are granted, in any order. delete
        // from the upper-case CREDENTIALS claim is not expected to count, and neither is reports
        // under another claim type.
        Assert.True(CredentialClaims.Grants(claims, "payments", "write,read"));
        Assert.False(CredentialClaims.Grants(claims, "payments", "delete"));
        Assert.False(CredentialClaims.Grants(claims, "reports"));
        // With * as the resource the check passes because one credential grants write.
        Assert.True(CredentialClaims.Grants(claims, "*", "write"));
        // GrantsAny passes when any pair is granted; pay does not match payments, so resources
        // match whole.
        Assert.True(CredentialClaims.GrantsAny(claims, [new("reports", "*"), new("payments", "read")]));
        Assert.False(CredentialClaims.GrantsAny(claims, [new("pay", "read")]));
        // A claim of *### grants any resource and operation.
        Assert.True(CredentialClaims.Grants([new Claim("credentials", "*###")], "anything", "x"));
        Assert.False(CredentialClaims.HasWildcard(claims));
        Assert.Equal("Payments###read,write", CredentialClaims.FindCredential(claims, "PAYMENTS"));
        // ValueOf returns everything after the first ###, or an empty string when there is none.
        Assert.Equal(("read,write", "a###b", ""), (CredentialClaims.ValueOf("p###read,write"), CredentialClaims.ValueOf("p###a###b"), CredentialClaims.ValueOf("p")));

        var principal = new ClaimsPrincipal(new ClaimsIdentity([new(ClaimTypes.Email, "a@b.c"), new("exp", "60"), new(ClaimTypes.Name, "Ann"), new("tenant", "t1"), new(ClaimTypes.NameIdentifier, "u1")]));
        // exp is read as Unix seconds, and the missing surname claim gives null.
        Assert.Equal(("a@b.c", DateTimeOffset.FromUnixTimeSeconds(60), "Ann", "t1", "u1", null),
            (principal.GetEmail(), principal.GetExpiration(), principal.GetFirstName(), principal.GetTenant(), principal.GetUserId(), principal.GetSurname()));
        Assert.Throws<ArgumentNullException>(() => ((ClaimsPrincipal)null!).GetEmail());

        Assert.Equal("HasCredential:payments=write", new HasCredentialAttribute("payments", "write").Policy);
        // With three arguments, each becomes a resource with operation *, joined by semicolons;
        // the Replace drops the third.
        Assert.Equal("HasCredential:payments=*;reports=*", new HasCredentialAttribute("payments", "reports", "x").Policy!.Replace(";x=*", ""));
        Assert.Equal("HasADGroup:Sales,Admins", new HasADGroupAttribute("Sales", "Admins").Policy);
        // The generic argument's type name serves as both the scheme and the settings name.
        Assert.Equal((nameof(BaseApiAuthSettings), nameof(BaseApiAuthSettings)), (new BasicAuthorizationAttribute<BaseApiAuthSettings>().AuthenticationSchemes, new BasicAuthorizationAttribute<BaseApiAuthSettings>().ServiceSettingName));
    }

    /// <summary>
    /// Round-trips the value through both serializers with the given converters and compares
    /// ToString forms rather than the objects.
    /// </summary>
    private static void RoundTrips<T>(T value, System.Text.Json.Serialization.JsonConverter stj, Newtonsoft.Json.JsonConverter newtonsoft) where T : class
    {
        var options = new JsonSerializerOptions { Converters = { stj } };
        Assert.Equal(value.ToString(), JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, options), options)?.ToString());
        Assert.Equal(value.ToString(), JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, newtonsoft), newtonsoft)?.ToString());
    }

    [Fact]
    public void Reflection_converters_round_trip_in_both_serializers()
    {
        var type = typeof(Sample);
        RoundTrips(type, new SystemTypeJsonConverter(), new NewtonsoftSystemTypeConverter());
        RoundTrips(type.Assembly.GetName(), new AssemblyNameJsonConverter(), new NewtonsoftAssemblyNameConverter());
        RoundTrips<MemberInfo>(type.GetProperty("Prop")!, new MemberInfoJsonConverter(), new NewtonsoftMemberInfoConverter());
        RoundTrips<MethodBase>(type.GetConstructor(Type.EmptyTypes)!, new MethodBaseJsonConverter(), new NewtonsoftMethodBaseConverter());
        RoundTrips(type.GetMethod("Run")!, new MethodInfoJsonConverter(), new NewtonsoftMethodInfoConverter());
        RoundTrips(type.GetField("Field")!, new FieldInfoJsonConverter(), new NewtonsoftFieldInfoConverter());
        RoundTrips(type.GetProperty("Prop")!, new PropertyInfoJsonConverter(), new NewtonsoftPropertyInfoConverter());
        RoundTrips(type.GetMethod("Run")!.GetParameters()[0], new ParameterInfoJsonConverter(), new NewtonsoftParameterInfoConverter());

        // An Assembly is written as its full name string and read back as the same loaded
        // assembly.
        var options = new JsonSerializerOptions { Converters = { new AssemblyJsonConverter() } };
        Assert.Equal($"\"{type.Assembly.FullName}\"", JsonSerializer.Serialize(type.Assembly, options));
        Assert.Equal(type.Assembly, JsonSerializer.Deserialize<Assembly>(JsonSerializer.Serialize(type.Assembly, options), options));
        Assert.Equal(type.Assembly, JsonConvert.DeserializeObject<Assembly>(JsonConvert.SerializeObject(type.Assembly, new NewtonsoftAssemblyConverter()), new NewtonsoftAssemblyConverter()));
        // An unknown type name reads as null instead of throwing.
        Assert.Null(JsonSerializer.Deserialize<Type>("\"No.Such.Type\"", new JsonSerializerOptions { Converters = { new SystemTypeJsonConverter() } }));
    }

    /// <summary>
    /// Minimal EF Core context, enough to get a tracked EntityEntry.
    /// </summary>
    public class Shop(DbContextOptions options) : DbContext(options)
    {
        public DbSet<Product> Products => Set<Product>();
    }

    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
    }

    [Fact]
    public void EntityEntry_converters_write_type_state_and_keys()
    {
        // Add puts the entity in the Added state without saving; the in-memory provider needs no
        // database.
        using var shop = new Shop(new DbContextOptionsBuilder().UseInMemoryDatabase("shop").Options);
        var entry = shop.Products.Add(new Product { Id = 7, Name = "pen" });

        const string expected = "{\"entityType\":\"Product\",\"state\":\"Added\",\"keys\":{\"Id\":\"7\"}}";
        Assert.Equal(expected, JsonSerializer.Serialize<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry>(entry, new JsonSerializerOptions { Converters = { new EntityEntryJsonConverter() } }));
        // Both converters write the entity's short type name, its state, and each key value as a
        // string.
        Assert.Equal(expected, JsonConvert.SerializeObject(entry, new NewtonsoftEntityEntryConverter()));
        // Reading an entry back through Newtonsoft gives null.
        Assert.Null(JsonConvert.DeserializeObject<Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry>(expected, new NewtonsoftEntityEntryConverter()));
    }

    public record Dates(DateOnly Day, DateOnly? Maybe);

    [Fact]
    public void DateOnly_converters_read_dates_date_times_and_nulls()
    {
        var options = new JsonSerializerOptions();
        options.AddDateOnlyConverters();

        // Date-time strings keep only the date, in both the ISO and the space-separated forms.
        Assert.Equal(new Dates(new DateOnly(2016, 9, 25), new DateOnly(2020, 1, 2)), JsonSerializer.Deserialize<Dates>("{\"Day\":\"2016-09-25T10:00:00Z\",\"Maybe\":\"2020-01-02 08:00\"}", options));
        Assert.Equal(new Dates(default, null), JsonSerializer.Deserialize<Dates>("{\"Day\":null,\"Maybe\":null}", options));
        // Values that do not parse, including 25.09.2016, give default(DateOnly), on the nullable
        // property too, rather than null or an exception.
        Assert.Equal(new Dates(default, default(DateOnly)), JsonSerializer.Deserialize<Dates>("{\"Day\":\"25.09.2016\",\"Maybe\":\"x\"}", options));
        // Dates are written as yyyy-MM-dd, and null stays null.
        Assert.Equal("{\"Day\":\"2016-09-25\",\"Maybe\":null}", JsonSerializer.Serialize(new Dates(new DateOnly(2016, 9, 25), null), options));
    }

    /// <summary>
    /// Has only a private constructor, so deserializing it goes through PrivateSetterConverter.
    /// </summary>
    public class Hidden
    {
        private Hidden()
        {
        }

        public string Name { get; set; } = "";
    }

    /// <summary>
    /// Combines a private setter, a readonly field, and a Guid that uses GuidConverter through its
    /// attribute.
    /// </summary>
    public class Locked
    {
        public string Name { get; private set; } = "";
        public readonly int Version = 1;
        [JsonConverter(typeof(GuidConverter))]
        public Guid Id { get; set; }
    }

    public class Output : BaseRuleData
    {
        public string? Result { get; set; }
    }

    [Fact]
    public void Dictionary_private_setter_and_guid_converters_and_rules_pipeline_state()
    {
        // ExtendedData is keyed by RulesPipelineStateTypes, and both serializers are expected to
        // write the key by its name.
        var state = new RulesPipelineState { ExtendedData = new() { [RulesPipelineStateTypes.Output] = new Output { Result = "ok", Success = true } } };
        Assert.Contains("\"Output\":", JsonSerializer.Serialize(state));
        Assert.Contains("\"Output\":", JsonConvert.SerializeObject(state));
        // DeepCopy gives a separate state with the same TraceId and the same output data.
        var copy = DeepCopyHelper.DeepCopy(state)!;
        Assert.Equal((copy.TraceId, "ok"), (state.TraceId, copy.GetPipelineOutputData<Output>()!.Result));
        // After a Newtonsoft round trip the output comes back typed. An absent input entry gives a
        // default Output with a null Result, not null.
        var fromNewtonsoft = JsonConvert.DeserializeObject<RulesPipelineState>(JsonConvert.SerializeObject(state))!;
        Assert.Equal(("ok", true), (fromNewtonsoft.GetPipelineOutputData<Output>()!.Result, fromNewtonsoft.GetPipelineOutputData<Output>()!.Success));
        Assert.Null(fromNewtonsoft.GetPipelineInputData<Output>()!.Result);

        // Enum-keyed dictionaries round-trip with either converter, and a JSON null reads as null.
        var options = new JsonSerializerOptions { Converters = { new EnumDictionaryConverter<DataSourceType, int>() } };
        var byEnum = new Dictionary<DataSourceType, int> { [DataSourceType.Cache] = 2 };
        Assert.Equal(byEnum, JsonSerializer.Deserialize<Dictionary<DataSourceType, int>>(JsonSerializer.Serialize(byEnum, options), options));
        var newtonsoft = new EnumNewtonSoftDictionaryConverter<DataSourceType, int>();
        Assert.Equal(byEnum, JsonConvert.DeserializeObject<Dictionary<DataSourceType, int>>(JsonConvert.SerializeObject(byEnum, newtonsoft), newtonsoft));
        Assert.Null(JsonConvert.DeserializeObject<Dictionary<DataSourceType, int>>("null", newtonsoft));

        // PrivatePropertyConverter lets Newtonsoft set Name despite its private setter.
        Assert.Equal("n", JsonConvert.DeserializeObject<Locked>("{\"Name\":\"n\"}", new JsonSerializerSettings { ContractResolver = new PrivatePropertyConverter() })!.Name);
        var hidden = new PrivateSetterConverter<Hidden>();
        Assert.Equal("{\"Name\":\"n\"}", JsonConvert.SerializeObject(JsonConvert.DeserializeObject<Hidden>("{\"Name\":\"n\"}", hidden), hidden));
        Assert.Null(JsonConvert.DeserializeObject<Hidden>("null", hidden));
        // A malformed GUID reads as Guid.Empty instead of throwing.
        Assert.Equal(Guid.Empty, JsonConvert.DeserializeObject<Locked>("{\"Id\":\"not a guid\"}")!.Id);
        var id = Guid.NewGuid();
        Assert.Equal(id, JsonConvert.DeserializeObject<Locked>($"{{\"Id\":\"{id}\"}}")!.Id);
        var guids = new GuidConverter();
        Assert.Equal(id, JsonConvert.DeserializeObject<Guid>(JsonConvert.SerializeObject(id, guids), guids));
        // Passed in as a converter, GuidConverter leaves other values alone, so the number stays a
        // long.
        Assert.Equal(5L, JsonConvert.DeserializeObject<Dictionary<string, object>>("{\"n\":5}", guids)!["n"]);

        // The extra names join the defaults, and META is expected to fold into Meta, leaving Meta
        // and token.
        Assert.Equal(["Meta", "token"], new MaskRequestResponseLoggingAttribute(MaskRequestResponseLoggingAttribute.MaskingScopeTypes.RequestOnly, "token", "META").SkipProperties);
    }

    [Fact]
    public void BaseRuleData_copies_deeply_and_prints_as_json()
    {
        var output = new Output { Result = "ok", Success = true, PauseDuration = 3 };

        // The copy is independent: changing its Result leaves the original at ok.
        var copy = output.DeepCopy<Output>();
        copy.Result = "changed";

        Assert.Equal(("ok", true, 3), (output.Result, copy.Success, copy.PauseDuration));
        Assert.Contains("\"Result\":\"ok\"", output.ToString());
        // Copying through the base type keeps the runtime subtype.
        Assert.Equal("b", DeepCopyHelper.DeepCopyPolymorphic<BaseRuleData>(new Output { Result = "b" }) is Output o ? o.Result : null);
    }

    public enum Color { Red, Green }

    public class SourceModel : BaseModel
    {
        public string? Name { get; set; }
    }

    public class TargetModel : BaseModel
    {
        public string? Name { get; set; }
        public int? Count { get; set; }
        public long? Total { get; set; }
        public Color Color { get; set; }
        public decimal Price { get; set; }
        public bool Success { get; set; } = true;
    }

    public record SourceRecord : BaseRecord
    {
        public string? Name { get; set; }
    }

    public record TargetRecord : BaseRecord
    {
        public string? Name { get; set; }
        public int? Count { get; set; }
        public long? Total { get; set; }
        public Color Color { get; set; }
        public decimal Price { get; set; }
        public bool Success { get; set; } = true;
    }

    [Fact]
    public void ConvertType_copies_properties_and_converts_additional_data()
    {
        // Keys match properties case-insensitively and values convert to the property type, enum
        // names included. TOTAL's x does not convert, so Total stays null, and Success, missing
        // from the data, keeps its true default.
        var data = new KeyValueList<string, string> { ["count"] = "5", ["TOTAL"] = "x", ["color"] = "green", ["price"] = "12.5" };

        // Name is copied across as a property and the rest comes from AdditionalData; models and
        // records behave alike.
        var model = new SourceModel { Name = "n", AdditionalData = data }.ConvertType<TargetModel>();
        var record = new SourceRecord { Name = "n", AdditionalData = data }.ConvertType<TargetRecord>();

        Assert.Equal(("n", 5, (long?)null, Color.Green, 12.5m, true), (model.Name, model.Count, model.Total, model.Color, model.Price, model.Success));
        Assert.Equal(("n", 5, (long?)null, Color.Green, 12.5m, true), (record.Name, record.Count, record.Total, record.Color, record.Price, record.Success));
    }

    public class Query
    {
        public string? Q { get; set; }
        public int Page { get; set; }
    }

    [Fact]
    public void KeyValueList_converts_to_query_strings_and_objects()
    {
        var list = new KeyValueList<string, string> { ["Q"] = "a b&c", ["Page"] = "2" };

        // Values are percent-encoded (space as %20, & as %26), and pairs keep insertion order.
        Assert.Equal("?Q=a%20b%26c&Page=2", list.ConvertToQueryString());
        // An empty list gives an empty string, and a null value gives an empty value.
        Assert.Equal(("", "?a="), (new KeyValueList<string, string>().ConvertToQueryString(), new KeyValueList<string, string?> { ["a"] = null }.ConvertToQueryString()));
        Assert.Equal(list, list.Convert());
        // String values convert to the property types, so Page becomes 2.
        Assert.Equal(("a b&c", 2), (list.GetDataObject<Query>().Q, list.GetDataObject<Query>().Page));
        Assert.Equal(list, new Dictionary<string, string>(list).ToKeyValueList());
    }

    public record Item(int Id, string Name);

    public class ItemSpec : Specification<Item>
    {
        /// <summary>
        /// Even ids in ascending order, 50 of the 100 items.
        /// </summary>
        public ItemSpec() => Query.Where(i => i.Id % 2 == 0).OrderBy(i => i.Id);
    }

    public class ItemNameSpec : Specification<Item, string>
    {
        public ItemNameSpec()
        {
            Query.Where(i => i.Id % 2 == 0).OrderBy(i => i.Id);
            Query.Select(i => i.Name);
        }
    }

    /// <summary>
    /// The service's repository, over a list: the counts and lists PaginatedListAsync asks for.
    /// </summary>
    public class ListRepository : DispatchProxy
    {
        /// <summary>
        /// Items 1 to 100, static and so shared by every proxy.
        /// </summary>
        public static readonly List<Item> Items = Enumerable.Range(1, 100).Select(i => new Item(i, "item" + i)).ToList();

        /// <summary>
        /// Answers CountAsync and ListAsync by the spec's type. The projecting spec is matched
        /// first because in Ardalis ISpecification&lt;Item, string&gt; is also an
        /// ISpecification&lt;Item&gt;.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            var evaluator = InMemorySpecificationEvaluator.Default;
            return (method!.Name, args![0]) switch
            {
                ("CountAsync", ISpecification<Item> spec) => Task.FromResult(evaluator.Evaluate(Items, spec).Count()),
                ("ListAsync", ISpecification<Item, string> spec) => Task.FromResult(evaluator.Evaluate(Items, spec).ToList()),
                ("ListAsync", ISpecification<Item> spec) => Task.FromResult(evaluator.Evaluate(Items, spec).ToList()),
                _ => throw new NotSupportedException(method.Name)
            };
        }
    }

    [Fact]
    public async Task PaginatedListAsync_pages_zero_based_with_a_default_size_of_20()
    {
        var repository = DispatchProxy.Create<IReadRepositoryBase<Item>, ListRepository>();

        // A size of 0 falls back to 20 and pages count from zero. So 50 even items make 3 pages,
        // and page 1 starts at the 21st even item, 42.
        var page = await repository.PaginatedListAsync(new ItemSpec(), 1, 0);
        Assert.Equal((50, 3, 20, 42), (page.TotalCount, page.TotalPages, page.PageSize, page.Data[0].Id));
        Assert.Equal((true, true), (page.HasPreviousPage, page.HasNextPage));
        // Page 2 holds the last 10 of the 50 names, starting at item82, with no next page.
        var names = await repository.PaginatedListAsync(new ItemNameSpec(), 2, 0);
        Assert.Equal(("item82", 10, false), (names.Data[0], names.Data.Count, names.HasNextPage));
        Assert.False((await repository.PaginatedListAsync(new ItemSpec(), 0, 10)).HasPreviousPage);
        // A negative page or a negative size throws ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => repository.PaginatedListAsync(new ItemSpec(), -1, 10));
        await Assert.ThrowsAsync<ArgumentException>(() => repository.PaginatedListAsync(new ItemSpec(), 0, -1));

        // HasOrderBy is true only once OrderBy has entries.
        Assert.Equal((false, true), (new PaginationFilter().HasOrderBy(), new PaginationFilter { OrderBy = ["Id"] }.HasOrderBy()));
    }

    [Fact]
    public void Settings_records_and_states_behave_as_described()
    {
        // With several stores, StoreName resolves to the default store's engine path kv-b and
        // SecretTypes to its list; both stores are effective.
        var vault = new VaultOptions { DefaultStore = "b", Stores = [new() { StoreName = "a" }, new() { StoreName = "b", EnginePath = "kv-b", SecretTypes = ["db"] }] };
        Assert.Equal(("kv-b", "db", 2), (vault.StoreName, vault.SecretTypes.Single(), vault.GetEffectiveStores().Count));
        var single = new VaultOptions { StoreName = "kv" };
        // A single StoreName makes one effective store whose engine path is its name.
        Assert.Equal(("kv", "kv"), (single.GetEffectiveStores().Single().StoreName, single.GetEffectiveStores().Single().ResolveEnginePath()));
        // An empty VaultOptions falls back to Secret.StoreName, and a store without EnginePath
        // resolves to its own name.
        Assert.Equal((Secret.StoreName, "s"), (new VaultOptions().StoreName, new VaultStoreOptions { StoreName = "s" }.ResolveEnginePath()));

        Assert.Equal((false, true), (new ModuleInformation().IsSubModule, new ModuleInformation { SubModule = new Core.Shared.Models.ServiceDiscovery.Module() }.IsSubModule));

        // The key is the id followed by -jobinformation, the bool argument sets IsDisabled, and
        // the third argument is the cron expression.
        Assert.Equal(("sync-jobinformation", "sync", true, "0 1 * * *"), (new JobState("sync", true, "0 1 * * *").Key, new JobState("sync", true).Id, new JobState("sync", true).IsDisabled, new JobState("s", null, "0 1 * * *").CronExpression));
        // A new KKBState's key carries today's date as MMddyyyy, while a deserialized key is kept
        // as it was read.
        Assert.Equal("kkb-" + DateTime.Now.ToString("MMddyyyy"), new KKBState("kkb").Key);
        Assert.Equal("kkb-12182026", JsonConvert.DeserializeObject<KKBState>("{\"Key\":\"kkb-12182026\"}")!.Key);
        // States of different types are not equal.
        Assert.NotEqual(new GenericState("k"), (State)new JobState());

        // With 5, ShouldRefresh is false; with -1 it is true, except while IsRefreshing is set.
        Assert.Equal((false, true), (new RefreshMetadata("k", 5).ShouldRefresh, new RefreshMetadata("k", -1).ShouldRefresh));
        Assert.False(new RefreshMetadata("k", -1) { IsRefreshing = true }.ShouldRefresh);

        var options = new StateStoreOptions { CustomRefreshIntervals = { ["a"] = 1 }, ExcludedKeys = { "x" } };
        // Clone copies the collections, so additions to the clone leave the original with one
        // entry each; the default interval is 30.
        var clone = options.Clone();
        clone.CustomRefreshIntervals["b"] = 2;
        clone.ExcludedKeys.Add("y");
        Assert.Equal((1, 1, 30), (options.CustomRefreshIntervals.Count, options.ExcludedKeys.Count, clone.DefaultRefreshIntervalMinutes));

        // DataBase64 is decoded and parsed as JSON into Data; ToString puts the topic and the type
        // name in brackets.
        var raw = new RawIntegrationEvent<Query> { DataBase64 = Convert.ToBase64String("{\"Q\":\"x\"}"u8.ToArray()), Topic = "t" };
        Assert.Equal(("x", "[t]-[RawIntegrationEvent`1]"), (raw.Data!.Q, raw.ToString()));
        Assert.Null(new RawIntegrationEvent<Query>().Data);
        // Data returns the same object on each read, so a change to it shows on the next read.
        raw.Data.Q = "y";
        Assert.Equal("y", raw.Data.Q);
    }

    [Fact]
    public void String_and_regex_helpers()
    {
        // Tokens between percent signs are date formats with optional offsets: -1d, +1M and +2y
        // are applied to now.
        Assert.Equal($"f-{DateTime.Now.AddDays(-1):yyyyMMdd}-{DateTime.Now.AddMonths(1):yyyyMM}-{DateTime.Now.AddYears(2):yyyy}.csv",
            "f-%yyyyMMdd-1d%-%yyyyMM+1M%-%yyyy+2y%.csv".ReplaceDateRegex());
        // A lone d token gives the day without zero padding.
        Assert.Equal(DateTime.Now.Day.ToString(), "%d%".ReplaceDateRegex());
        // In masks, * and ? become regex wildcards, and date tokens are expanded first.
        Assert.Matches("report_*.csv".ConvertMaskToRegex(), "report_2024.csv");
        Assert.Matches("%yyyyMMdd%_?.txt".ConvertMaskToRegex(), $"{DateTime.Now:yyyyMMdd}_a.txt");
        // Globs are anchored and dots escaped, with * as .* and ? as a single dot; an empty glob
        // matches anything.
        Assert.Equal(("^a\\.b.*.$", ".*"), ("a.b*?".ConvertGlobToRegex(), "".ConvertGlobToRegex()));
        // Left and Right stop at the string's length, and 0 gives an empty string.
        Assert.Equal(("cde", "ab", "abcde", ""), ("abcde".Right(3), "abcde".Left(2), "abcde".Left(9), "abc".Right(0)));
        // Turkish letters fold to ASCII in both cases: İ to I, ç to c, ğ to g.
        Assert.Equal(("ISTANBUL CAGLAR", "istanbul çağlar".ToLowerAndNormalize()), ("İstanbul Çağlar".ToUpperAndNormalize(), "istanbul caglar"));
        Assert.Equal("kirikkale", "Kırıkkale".ToLowerAndNormalize());
        // Each whitespace character is replaced on its own, so runs give repeated underscores that
        // the Replace calls collapse.
        Assert.Equal("a_b_c", "a \t b\nc".ReplaceWhitespace("_").Replace("__", "_").Replace("__", "_"));
        // Pieces are numbered from 1 by position, and empty pieces are dropped but still counted,
        // so a||c gives 1 a and 3 c.
        Assert.Equal([new("1", "a"), new Tuple<string, string>("3", "c")], StringOperationHelpers.SeparateTextBySplitChar("a||c", '|'));
        // Only digits are kept and leading zeros are dropped; null gives an empty string.
        Assert.Equal(("1203", ""), (StringOperationHelpers.ExtractNumeric("TR-001203"), StringOperationHelpers.ExtractNumeric(null)));
        // Decode undoes two rounds of percent-encoding; null gives null.
        Assert.Equal(("job?x=1", null), (JobIdHelper.Decode("job%253Fx%253D1"), JobIdHelper.Decode(null)));
        // A five-field cron expression is valid; a word or an empty string is not.
        Assert.Equal((true, false, false), (CronHelper.IsValidCronExpression("*/5 * * * *"), CronHelper.IsValidCronExpression("daily"), CronHelper.IsValidCronExpression("")));
    }

    /// <summary>
    /// Gives the reflection helpers const strings, an int const, a static readonly field, and a
    /// nested class that mixes static and const.
    /// </summary>
    public class Constants
    {
        public const string A = "a";
        public const int B = 1;
        public static readonly string C = "c";

        public class Nested
        {
            public static string D = "d";
            public const string E = "e";
        }
    }

    [Fact]
    public void Dictionary_type_and_predicate_extensions()
    {
        var id = Guid.NewGuid();
        // Strings convert to Guid, int, an enum by name, and DateTime, and an object converts to
        // Query; a failed conversion returns the given default, here 7.
        var values = new Dictionary<string, object?> { ["id"] = id.ToString(), ["n"] = "42", ["color"] = "green", ["when"] = "2020-01-02", ["bad"] = "x", ["obj"] = new { Q = "q" } };
        Assert.Equal((id, 42, Color.Green, new DateTime(2020, 1, 2), 7, "q"),
            (values.GetSafeValueOrDefault<Guid>("id"), values.GetSafeValueOrDefault<int>("n"), values.GetSafeValueOrDefault<Color>("color"),
             values.GetSafeValueOrDefault<DateTime>("when"), values.GetSafeValueOrDefault("bad", 7), values.GetSafeValueOrDefault<Query>("obj")!.Q));
        // A string-valued dictionary works the same way, and an empty string for int gives 0.
        Assert.Equal((id, 0), (new Dictionary<string, string> { ["id"] = id.ToString() }.GetSafeValueOrDefault<Guid>("id"), new Dictionary<string, string> { ["n"] = "" }.GetSafeValueOrDefault<int>("n")));
        var byEnum = new Dictionary<DataSourceType, object?> { [DataSourceType.Cache] = 5, [DataSourceType.Factory] = "x" };
        // Enum keys work the same way, and a value that cannot convert gives the supplied -1.
        Assert.Equal((5, -1), (byEnum.GetSafeValueOrDefault<int, DataSourceType>(DataSourceType.Cache), byEnum.GetSafeValueOrDefault(DataSourceType.Factory, -1)));
        var target = new Dictionary<string, object> { ["a"] = 1 };
        // AddOrUpdate replaces an existing value, and GetValue gives the default when the stored
        // value has another type.
        target.AddOrUpdate("a", 2);
        target.AddOrUpdate("b", "x");
        Assert.Equal((2, "x", 0), (DictionaryExtensions.GetValue<int>(target, "a"), DictionaryExtensions.GetValue<string>(target, "b"), DictionaryExtensions.GetValue<int>(target, "b")));

        // Only the outer class's const strings count, not static readonly fields or int constants.
        Assert.Equal(["a"], typeof(Constants).GetAllPublicConstantValues<string>());
        // Nested classes contribute both their static and their const string values.
        Assert.Equal(["d", "e"], typeof(Constants).GetNestedClassesStaticStringValues().Order());
        Func<int, bool> even = i => i % 2 == 0;
        // Not negates the predicate, so odd numbers remain.
        Assert.Equal([1, 3], new[] { 1, 2, 3 }.Where(even.Not()));
        // The embedded resource is found from a lower-case fragment of its name; a missing one
        // gives an empty string.
        Assert.Contains("class FakeLogger", typeof(ModelTests).Assembly.GetEmbeddedResourceFileContent("fakes"));
        Assert.Equal("", typeof(ModelTests).Assembly.GetEmbeddedResourceFileContent("missing"));
    }

    [Fact]
    public void SafeParser_through_its_callers_and_state_store_keys()
    {
        // The queue name holds only lower-case letters, digits, underscores and hyphens.
        Assert.Matches("^[a-z0-9_-]+$", HangfireQueues.CurrentInstance);
        // For a given input, the mutex meta prints as a fixed 32-character hex string.
        Assert.Equal("5d41402abc4b2a76b9719d911017c592", new Core.Shared.BackgroundJob.BatchOperationJobMutextMeta("hello").ToString());
        Assert.Equal(DateTime.Now.AddDays(-2).ToString("yyyyMMdd"), "%yyyyMMdd-2d%".ReplaceDateRegex());
        // The state store key list holds only use-vault.
        Assert.Equal(["use-vault"], AppConstants.GetStateStoreKeyList());
    }

    /// <summary>
    /// Minimal ILogger that keeps formatted messages, scope states and a settable minimum level.
    /// </summary>
    private class CapturingLogger : Microsoft.Extensions.Logging.ILogger
    {
        public List<(Microsoft.Extensions.Logging.LogLevel Level, string Message, Exception? Exception)> Entries { get; } = [];
        public List<object> Scopes { get; } = [];
        public Microsoft.Extensions.Logging.LogLevel Minimum { get; set; } = Microsoft.Extensions.Logging.LogLevel.Debug;

        public IDisposable BeginScope<TState>(TState state) where TState : notnull
        {
            Scopes.Add(state);
            // Any IDisposable can serve as the scope handle.
            return new MemoryStream();
        }

        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => logLevel >= Minimum;

        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) =>
            Entries.Add((logLevel, formatter(state, exception), exception));
    }

    [Fact]
    public async Task LoggingExtensions_time_scope_and_choose_levels()
    {
        var logger = new CapturingLogger();
        // Each timing call logs a Debug start line; a throwing operation is logged as failed and
        // the exception is rethrown.
        Assert.Equal(3, logger.LogExecutionTime("sum", () => 3));
        Assert.Equal(4, await logger.LogExecutionTimeAsync("async", () => Task.FromResult(4)));
        Assert.Throws<InvalidOperationException>(() => logger.LogExecutionTime<int>("fail", () => throw new InvalidOperationException()));
        Assert.Equal(["Starting operation: sum", "Starting async operation: async", "Starting operation: fail"], logger.Entries.Where(e => e.Level == Microsoft.Extensions.Logging.LogLevel.Debug).Select(e => e.Message));
        Assert.StartsWith("Operation failed: fail after", logger.Entries.Last().Message);
        // The scope state is a dictionary with the operation name under Operation.
        Assert.Equal("sum", ((Dictionary<string, object>)logger.Scopes[0])["Operation"]);

        logger.Entries.Clear();
        // With the minimum at Debug, LogMethodEntry writes nothing, so the first entry comes from
        // LogObject.
        logger.LogMethodEntry();
        logger.LogObject(Microsoft.Extensions.Logging.LogLevel.Information, "query", new Query { Q = "x" });
        logger.LogHttpCall("GET", "/a", 404, TimeSpan.FromMilliseconds(5));
        // A 404 logs at Error and a 302 at Information.
        logger.LogHttpCall("GET", "/a", 302, TimeSpan.FromMilliseconds(5));
        // With success true and an exception, the level is Error but the text still says
        // succeeded.
        logger.LogServiceCall("svc", "op", TimeSpan.Zero, true, new Exception());
        Assert.Equal([Microsoft.Extensions.Logging.LogLevel.Information, Microsoft.Extensions.Logging.LogLevel.Error, Microsoft.Extensions.Logging.LogLevel.Information, Microsoft.Extensions.Logging.LogLevel.Error], logger.Entries.Select(e => e.Level));
        // The object is written as JSON after its label.
        Assert.Equal("query: {\"Q\":\"x\",\"Page\":0}", logger.Entries[0].Message);
        Assert.Contains("succeeded", logger.Entries[3].Message);

        logger.Minimum = Microsoft.Extensions.Logging.LogLevel.Trace;
        logger.LogMethodEntry();
        // Once the minimum is Trace, the entry line is written and names the calling test method
        // and its file.
        Assert.StartsWith("→ Entering LoggingExtensions_time_scope_and_choose_levels [ModelTests.cs:", logger.Entries.Last().Message);
    }
}
