/*
 * Defines the reply that returns a playAuth text value inside a nested result object.
 */
namespace Raltador.Classroom.External.VideoPlayAuth
{
    public class Response
    {
        public string retCode { get; set; }

        public string retMsg { get; set; }

        public Result result { get; set; }

    }
    public class Result
    {
        public string playAuth { get; set; }
    }

}
