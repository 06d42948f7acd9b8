/*
 * Defines the reply that lists schools: a status code and message, plus a list of school records
 * made of six text fields each.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.AllSchool
{
    public class Response
    {
        public string retCode { get; set; }
        public string retMsg { get; set; }
        /// <summary>
        /// Stays null unless it is set, because the list is never created here.
        /// </summary>
        public List<SchoolOriginal> result { get; set; }
    }

    /// <summary>
    /// One school record.
    /// </summary>
    public class SchoolOriginal
    {
        public string address { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        public string schoolId { get; set; }
        public string schoolLogo { get; set; }
        public string web { get; set; }
    }

}
