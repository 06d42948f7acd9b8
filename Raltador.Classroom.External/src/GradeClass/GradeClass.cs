/*
 * Defines the reply that lists classes, where each class record holds its own gradeId, name and
 * room number, plus a count.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.GradeClass
{
    public class Response
    {
        public string retMsg { set; get; }
        public string retCode { set; get; }
        public List<ClassOriginal> result { set; get; }
    }

    public class ClassOriginal
    {
        public string classId { set; get; }
        /// <summary>
        /// The count is stored as text, so callers must parse it before doing any arithmetic.
        /// </summary>
        public string count { set; get; }
        public string gradeId { set; get; }
        public string name { set; get; }
        public string roomNum { set; get; }
    }
}
