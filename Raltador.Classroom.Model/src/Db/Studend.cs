/*
 * Holds one student record under the TableInfo name db_studend, and derives from MvvmNotify so
 * each setter raises a change notification by name. Selected and Pinyin are marked Filter=true.
 * The static ToList builds a list of these objects from a DataTable one row at a time, and gives
 * each one a Class that holds only an Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name = "db_studend")]
    public class Studend : MvvmNotify
    {
        private int _id;
        private string _name;
        private string _sex;
        private string _iccardno;
        private Class _class;
        private string _mac;
        private string _originalid;
        private bool _selected;
        private string _pinyin;

        public int Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        public string Sex
        {
            get { return _sex; }
            set { _sex = value; RaisePropertyChanged("Sex"); }
        }

        public string IcCardNo
        {
            get { return _iccardno; }
            set { _iccardno = value; RaisePropertyChanged("IcCardNo"); }
        }

        public Class Class
        {
            get { return _class; }
            set { _class = value; RaisePropertyChanged("Class"); }
        }

        public string Mac
        {
            get { return _mac; }
            set { _mac = value; RaisePropertyChanged("Mac"); }
        }

        public string OriginalId
        {
            get { return _originalid; }
            set { _originalid = value; RaisePropertyChanged("OriginalId"); }
        }

        [FieldInfo(Filter = true)]
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value; RaisePropertyChanged("Selected");
            }
        }

        [FieldInfo(Filter = true)]
        public string Pinyin
        {
            get
            {
                return _pinyin;
            }
            set
            {
                _pinyin = value; RaisePropertyChanged("Pinyin");
            }
        }

        /// <summary>
        /// Reads each row by column name, so the table must have columns named Id, Name, Sex,
        /// IcCardNo, Class, Mac and OriginalId, or the indexer throws. An empty table gives an
        /// empty list, and a null table throws. Selected and Pinyin keep their defaults, and every
        /// assignment raises its change notification.
        /// </summary>
        public static List<Studend> ToList(DataTable dt)
        {
            List<Studend> students = new List<Studend>();
            foreach (DataRow dr in dt.Rows)
            {
                Studend model = new Studend();
                // Id is cast directly without a DBNull check, so this column must hold a non-null
                // int in every row.
                model.Id = (int)dr["Id"];
                model.Name = dr["Name"] == DBNull.Value ? null : (string)dr["Name"];
                model.Sex = dr["Sex"] == DBNull.Value ? null : (string)dr["Sex"];
                model.IcCardNo = dr["IcCardNo"] == DBNull.Value ? null : (string)dr["IcCardNo"];
                // Only the class id comes from the row, so the code builds a Class that holds just
                // that Id. For example, Class 5 gives a Class with Id 5, and DBNull gives Id 0.
                // Name, Grade and the other fields stay unset.
                model.Class = new Class
                {
                    Id = dr["Class"] == DBNull.Value ? 0 : (int)dr["Class"]
                };
                model.Mac = dr["Mac"] == DBNull.Value ? null : (string)dr["Mac"];
                model.OriginalId = dr["OriginalId"] == DBNull.Value ? null : (string)dr["OriginalId"];
                students.Add(model);
            }
            return students;
        }
    }
}
