/*
 * Defines the course list reply; each lowercase-named subject record has a course id, a full name
 * and a short name.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.Subject
{
    public class Response
    {
        public string retCode { get; set; }
        public string retMsg { get; set; }
        public List<subject> result { get; set; }
    }

    public class subject
    {
        public string courseId { get; set; }
        public string courseName { get; set; }
        public string courseShortName { get; set; }
    }
}
