using Core.Shared.API;
using Newtonsoft.Json;

namespace Core.Shared.Tests;

public class ModelTests
{
    [Fact]
    public void ErrorResult_serializes_with_its_json_names()
    {
        var json = JsonConvert.SerializeObject(new ErrorResult("NOT_FOUND", "missing").SetStatusCode(404).SetTraceId("t1"));

        Assert.Contains("\"code\":\"NOT_FOUND\"", json);
        Assert.Contains("\"statusCode\":404", json);
        Assert.Contains("\"traceId\":\"t1\"", json);
    }
}
