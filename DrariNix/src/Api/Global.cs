/*
 * Keeps the API URL, token and language on one shared instance, which the private constructor
 * prevents duplicating.
 */
namespace DrariNix.Api
{
    public class Global
    {
        public static Global Instance => instance;
        private static readonly Global instance = new Global();
        private Global() { }

        public string ApiUrl{ get; set; }
        public string ApiToken { get; set; }
        public string Language { get; set; }
    }
}
