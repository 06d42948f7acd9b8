/*
 * Defines the timetable reply: a list of rows, each with a code, one text entry per weekday from
 * monday to friday, and an integer sort value.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.Schedule
{
    public class Response
    {
        public string retCode { set; get; }
        public string retMsg { set; get; }

        public List<Sch> result { set; get; }
    }

    public class Sch
    {
        public string code { set; get; }
        public string monday { set; get; }
        public string tuestday { set; get; }
        public string wednesday { set; get; }
        public string thursday { set; get; }
        public string friday { set; get; }
        public int sort { set; get; }
    }
}
