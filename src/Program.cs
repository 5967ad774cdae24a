/*
 * Hosts one shared service instance over unsecured basic HTTP on the local machine so the phone
 * client can push accelerometer readings, then keeps the console open until a key is pressed.
 */
using System;

using System.ServiceModel;

namespace WP7AccelerometerService
{
    [ServiceContract]
    interface IWP7AccelerometerService
    {
        [OperationContract]
        void ReportAccelerometerData(float x, float y, float z);
    }

    class Program
    {
        static WP7AccelerometerService _wp7AccelerometerService;

        static void Main(string[] args)
        {
            try
            {
                // The service constructor connects its named pipe and waits with no timeout, so
                // startup stalls here until the pipe server is listening.
                _wp7AccelerometerService = new WP7AccelerometerService();

                // Passing an instance rather than a type works only because the service class is
                // marked as a single instance.
                ServiceHost serviceHost = new ServiceHost(_wp7AccelerometerService, new Uri("http://localhost:8192/"));
                // The relative address is appended to the base address given above.
                serviceHost.AddServiceEndpoint(typeof(IWP7AccelerometerService), new BasicHttpBinding(BasicHttpSecurityMode.None), "WP7AccelerometerService");
                serviceHost.Open();

                Console.WriteLine("WP7 Accelerometer Service opened!");
                Console.WriteLine("Now run the WP7 Accelerometer Client on the phone.");
                Console.WriteLine("Press any key to end the service.");

            }
            catch(Exception error) 
            {
                Console.WriteLine("Failed to start WP7 accelerometer service.\nMake sure the application has Administrator privilages.\n\nError details {0}", error.Message);
            }

            // This line also runs after a failure, so the error text stays readable.
            Console.ReadKey();
        }
    }
}
