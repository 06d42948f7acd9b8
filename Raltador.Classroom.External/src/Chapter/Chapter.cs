/*
 * Defines the chapter list reply: status text plus a list of chapterId and chapterName pairs.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.Chapter
{
    public class Response
    {
        public string retMsg { set; get; }
        public string retCode { set; get; }
        public List<Chapter> result { set; get; }
    }

    public class Chapter
    {
        public string chapterId { set; get; }
        public string chapterName { get; set; }
    }
}
