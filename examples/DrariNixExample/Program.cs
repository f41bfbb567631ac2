using System;
using DrariNix.Api;
using Newtonsoft.Json.Linq;

namespace DrariNixExample
{
    /// <summary>
    /// A service of the example: the JSON at one address.
    /// </summary>
    public class JsonService : BaseClientService
    {
        public static JObject Fetch(string address)
        {
            return GetResult<JObject>(address, "");
        }
    }

    public static class Program
    {
        /// <summary>
        /// Usage: DrariNixExample ADDRESS [API_TOKEN]
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DrariNixExample ADDRESS [API_TOKEN]");
                return 2;
            }

            Global.Instance.ApiToken = args.Length > 1 ? args[1] : "";
            Console.WriteLine(JsonService.Fetch(args[0]));
            return 0;
        }
    }
}
