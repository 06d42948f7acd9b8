/*
 * Saves questions, first uploading an attached Base64 image when one is present and storing the
 * path the upload returns in Image before the insert or update.
 */
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.DAL.Util;

namespace Raltador.Classroom.DAL.Db
{
    public class QuestionDAL : BaseDAL<Question>
    {
        public bool AddQuestion(Question question)
        {
            // Both the image name and the Base64 data must be non-empty; otherwise Image is saved
            // unchanged.
            if (!string.IsNullOrEmpty(question.Image) && !string.IsNullOrEmpty(question.ImageBase64))
            {
                question.Image = FileUtil.UploadFile(question.ImageBase64, question.Image);
            }
            return _dbh.Insert<Question>(question);
        }

        public bool UpdateQuestion(Question question)
        {
            if (!string.IsNullOrEmpty(question.Image) && !string.IsNullOrEmpty(question.ImageBase64))
            {
                question.Image = FileUtil.UploadFile(question.ImageBase64, question.Image);
            }
            return _dbh.Update<Question>(question);
        }
    }
}
