using System;
using System.Collections.Generic;
using System.IO;
using LogHelper;
using Xunit;

public class LogWrapperTests
{
    [Fact]
    public void LogsThroughTheMappedLoggerOfTheConfigFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        string logFile = Path.Combine(folder, "test.log");
        File.WriteAllText(Path.Combine(folder, "NLog.config"),
            "<nlog xmlns='http://www.nlog-project.org/schemas/NLog.xsd' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" +
            "<targets><target name='f' xsi:type='File' fileName='" + logFile + "' " +
            "layout='${logger}|${message}|${event-properties:item=accountid}|${event-properties:item=column}|${exception}'/></targets>" +
            "<rules><logger name='*' minlevel='Trace' writeTo='f'/></rules></nlog>");
        File.WriteAllText(Path.Combine(folder, "appid-logger-mapping.config"), "other=wrong\nmyapp=mapped\n");

        LogWrapper wrapper = new LogWrapper("42", "myapp", folder);
        wrapper.Log(LogType.Error, new Dictionary<object, object> { { "column", "extra" } }, new InvalidOperationException("boom"), "hello {0}", "world");

        Assert.Equal("mapped|hello world|42|extra|boom", File.ReadAllText(logFile).Trim());
    }

    [Fact]
    public void EmptyAccountIdThrows()
    {
        Assert.Throws<ArgumentNullException>(() => new LogWrapper(" ", "myapp"));
    }
}
