/*
 * Defines plain auto-property types that nest into one shape. UploadModel carries school, grade,
 * subject and useroid strings plus a JsonModel, whose DataList holds Bank entries; each Bank has a
 * Child whose DataList holds Item entries. Bank repeats the QuestionBank properties and Item
 * repeats those of Question, but neither has change notifications or attributes. An Item refers to
 * its bank only through GetBankClass, which holds just an Id.
 */
using System;
using System.Collections.Generic;

namespace Raltador.Classroom.Model
{
    public class UploadModel
    {

        public string ShoolId { get; set; }
        public string gradeId { get; set; }
        public string subjectId { get; set; }
        public string useroid { get; set; }

        public JsonModel json { get; set; }


    }

    public class JsonModel
    {
        /// <summary>
        /// MaxPage sits beside DataList both here and in Child.
        /// </summary>
        public int MaxPage { get; set; }

        public List<Bank> DataList { get; set; }
    }


    public class Bank
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsShare { get; set; }

        public string CreateUser { get; set; }

        public string CreateUserName { get; set; }

        public DateTime CreateTime { get; set; }

        public string Type { get; set; }

        public string SubJectId { get; set; }

        public string ChapterId { get; set; }

        public string PointId { get; set; }

        public string SchoolId { get; set; }

        public string GradeId { get; set; }

        public string Mp3Path { get; set; }

        public string Mp3PathBase64 { get; set; }

        public Child child { get; set; }
    }
    public class Child
    {
        public int MaxPage { get; set; }

        public List<Item> DataList { get; set; }
    }
    public class Item
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Image { get; set; }

        public string ImageBase64 { get; set; }

        public bool MultipleChoice { get; set; }

        public string ChooseTrue { get; set; }

        public int AnswerCount { get; set; }

        public bool JudgmentTrue { get; set; }

        /// <summary>
        /// Point is an int here, although Question and Questionsend hold it as a decimal, so a
        /// fractional score cannot be carried in this field.
        /// </summary>
        public int Point { get; set; }

        public int Sort { get; set; }

        public GetBankClass QuestionBank { get; set; }
        public string ImagePath { get; set; }
    }

    public class GetBankClass
    {
        public int Id { get; set; }
    }
}
