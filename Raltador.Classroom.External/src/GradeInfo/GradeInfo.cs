/*
 * Defines the reply that lists grades; each grade record carries its schoolId, a name, and a class
 * count stored as text.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.GradeInfo
{
    public class Response
    {
        public string retCode { set; get; }
        public string retMsg { set; get; }
        public List<GradeOriginal> result { set; get; }
    }

    public class GradeOriginal
    {
        public string classCount { set; get; }
        public string gradeId { set; get; }
        public string name { set; get; }
        public string schoolId { set; get; }
    }
}
