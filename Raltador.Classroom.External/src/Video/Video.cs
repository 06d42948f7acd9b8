/*
 * Defines a paged video list reply. Its result holds the paging counters and the items on the
 * page, and each item describes one video by file id, title, image, course, grade, term, chapter
 * and uploader.
 */
using System.Collections.Generic;

namespace Raltador.Classroom.External.Video
{
    public class Response
    {
        /// <summary>
        /// This is a single object rather than a list; the items sit in result.Datas.
        /// </summary>
        public Result result { get; set; }
        public string retCode { get; set; }
        public string retMsg { get; set; }
    }
    public class Result
    {
        /// <summary>
        /// 当前页
        /// </summary>
        public int currentPage { get; set; }
        /// <summary>
        /// 数据总条数
        /// </summary>
        public int rowCount { get; set; }
        /// <summary>
        /// 每页条数
        /// </summary>
        public int pageNum { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int pageCount { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public List<DataItem> Datas { set; get; }
    }
    /// <summary>
    /// Every field is text, including the video time and the upload date, so no date or duration
    /// format is enforced here.
    /// </summary>
    public class DataItem
    {
        public string fileId { set; get; }
        public string gradeSection { get; set; }
        public string videoImage { get; set; }
        public string videoTitle { get; set; }
        public string videoTime { get; set; }
        public string courseName { get; set; }
        public string gradeName { get; set; }
        public string semesterName { get; set; }
        public string chapterPoint { get; set; }
        public string uploaderName { set; get; }
        public string uploadDate { set; get; }
    }
}
