/*
 * Runs the built service as a child process and checks it end to end. The test owns the
 * "Accelerometer" pipe the service connects to, and it posts SOAP readings over HTTP as a client.
 * Each test creates the pipe before starting the service, reads output until the startup banner or
 * error text, and ends the service by writing a line to its input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Xunit;

// The test plays the receiving program and the phone; the service runs under a pseudo-terminal,
// where a line written to its input is the key press that ends it.
public class ServiceTests
{
    /// <summary>
    /// Climbs four folders from the test output folder to the service's Debug build for net48, so
    /// this path depends on both build layouts.
    /// </summary>
    static readonly string Exe = Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48/WP7AccelerometerService.exe");

    static Process Start(out string output)
    {
        // script -qfec runs mono under a pseudo-terminal and writes no typescript file, because
        // the target is /dev/null.
        var p = Process.Start(new ProcessStartInfo("script", $"-qfec \"mono {Exe}\" /dev/null") { RedirectStandardInput = true, RedirectStandardOutput = true });
        output = "";
        // Blocks until a marker line arrives, or until the stream ends if no marker ever appears;
        // output keeps every line read up to that point.
        for (string line; (line = p.StandardOutput.ReadLine()) != null; )
        {
            output += line + "\n";
            if (line.Contains("opened!") || line.Contains("Error details")) break;
        }
        return p;
    }

    [Fact]
    public void StartConnectsOpensAndEndsOnKey()
    {
        using var pipe = new NamedPipeServerStream("Accelerometer", PipeDirection.In);
        var p = Start(out var output);
        pipe.WaitForConnection();
        Assert.Contains("WP7 Accelerometer Service opened!", output);
        p.StandardInput.WriteLine();
        Assert.True(p.WaitForExit(10000));
    }

    [Fact]
    public void ReportedReadingsReachThePipeInOrder()
    {
        using var pipe = new NamedPipeServerStream("Accelerometer", PipeDirection.In);
        var p = Start(out _);
        pipe.WaitForConnection();
        using var http = new HttpClient();
        http.DefaultRequestHeaders.Add("SOAPAction", "\"http://tempuri.org/IWP7AccelerometerService/ReportAccelerometerData\"");
        foreach (var reading in new[] { "<x>1.5</x><y>-2</y><z>9.81</z>", "<x>0</x><y>0.25</y><z>-1</z>" })
        {
            var body = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><ReportAccelerometerData xmlns=\"http://tempuri.org/\">" + reading + "</ReportAccelerometerData></s:Body></s:Envelope>";
            // Result blocks until the service answers, so the readings are sent in order.
            var response = http.PostAsync("http://localhost:8192/WP7AccelerometerService", new StringContent(body, Encoding.UTF8, "text/xml")).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        }
        p.StandardInput.WriteLine();
        p.WaitForExit();
        // Two readings of three 4-byte floats make 24 bytes, which are read from the pipe after
        // the service exits.
        var data = new byte[24];
        pipe.ReadExactly(data);
        Assert.Equal(new[] { 1.5f, -2f, 9.81f, 0f, 0.25f, -1f }, Enumerable.Range(0, 6).Select(i => BitConverter.ToSingle(data, i * 4)));
    }

    [Fact]
    public void StartReportsATakenPort()
    {
        using var pipe = new NamedPipeServerStream("Accelerometer", PipeDirection.In);
        // The test expects the service to fail to start while this listener holds port 8192.
        var listener = new TcpListener(IPAddress.Loopback, 8192);
        listener.Start();
        var p = Start(out var output);
        listener.Stop();
        Assert.Contains("Failed to start WP7 accelerometer service.", output);
        Assert.Contains("Error details", output);
        p.StandardInput.WriteLine();
        p.WaitForExit();
    }
}
