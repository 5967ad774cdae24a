// Stand-in for the receiving program, an outside program this project does not hold: it creates
// the pipe "Accelerometer" and prints each 12-byte reading as "x y z".
using System;
using System.IO.Pipes;

class Receiver
{
    static void Main()
    {
        var pipe = new NamedPipeServerStream("Accelerometer", PipeDirection.In);
        pipe.WaitForConnection();
        var data = new byte[12];
        int read = 0, n;
        while ((n = pipe.Read(data, read, 12 - read)) > 0)
        {
            read += n;
            if (read < 12) continue;
            Console.WriteLine("{0} {1} {2}", BitConverter.ToSingle(data, 0), BitConverter.ToSingle(data, 4), BitConverter.ToSingle(data, 8));
            read = 0;
        }
    }
}
