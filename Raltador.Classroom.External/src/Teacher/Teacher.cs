/*
 * Defines the teacher list reply. Each teacher record holds contact, course and profile text, a
 * head image given both as a URL and as base64 text, and a list of classes.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.Teacher
{
    public class Response
    {
        public List<Teacher> result { get; set; }
        public string retCode { get; set; }
        public string retMsg { get; set; }
    }

    public class Teacher
    {
        public string cellPhone { get; set; }
        public string certificate { get; set; }
        public string code { get; set; }
        public string course { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Both headBase64 and headUrl can be filled, and nothing here decides which one is used.
        /// </summary>
        public string headBase64 { get; set; }
        public string headUrl { get; set; }
        public string headmaster { get; set; }
        /// <summary>
        /// Stays null unless the reply sets it, because the list is not created here.
        /// </summary>
        public List<string> inClassList { get; set; }
        public string name { get; set; }
        public string sex { get; set; }
        public string teacherWrote { get; set; }
        public string telePhone { get; set; }
        public string tutor { get; set; }

        /// <summary>
        /// 教师账号
        /// </summary>
        public string teaAccount { get; set; }
    }
}
