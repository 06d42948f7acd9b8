/*
 * Holds the three text fields of an access token reply.
 */
namespace Raltador.Classroom.External.AccessToken
{
    public class Response
    {
        public string result { get; set; }
        public string retCode { get; set; }
        public string retMsg { get; set; }
    }
}
