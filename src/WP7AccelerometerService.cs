/*
 * Forwards each reading the phone reports over an outbound local named pipe as one 12-byte record.
 * A single instance handles every call, so all calls write through the one pipe connection opened
 * at construction.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.IO.Pipes;

namespace WP7AccelerometerService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class WP7AccelerometerService : IWP7AccelerometerService
    {
        private const string pipeName = "Accelerometer";
        private NamedPipeClientStream _pipe;

        public WP7AccelerometerService()
        {
            _pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
            // With no timeout, this waits until a server creates the pipe.
            _pipe.Connect();
        }

        public void ReportAccelerometerData(float x, float y, float z)
        {
            // Each float becomes 4 bytes in the machine's native byte order, and the reader must
            // use the same order.
            var x_bytes = BitConverter.GetBytes(x);
            var y_bytes = BitConverter.GetBytes(y);
            var z_bytes = BitConverter.GetBytes(z);

            // Bytes 0–3 hold x, 4–7 hold y and 8–11 hold z.
            var data = new byte[]
                {
                    x_bytes[0], x_bytes[1], x_bytes[2], x_bytes[3],
                    y_bytes[0], y_bytes[1], y_bytes[2], y_bytes[3],
                    z_bytes[0], z_bytes[1], z_bytes[2], z_bytes[3]
                };

            // There is no length prefix or delimiter, so the reader splits the stream into fixed
            // 12-byte records.
            _pipe.Write(data, 0, data.Length);
        }
    }
}
