/*
 * Holds one device record under the TableInfo name db_device, as plain properties that raise no
 * change notification even though Raltador.Mvvm is imported. Two properties carry FieldInfo
 * settings, and Clone makes a shallow copy.
 */
using System;
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_device")]
    public class Device
    {
        private int _id;
        private string _ip;
        private string _mac;
        private DateTime _regtime;
        private bool _lockStatus;
        private bool _shutdownStatus;
        private bool _status;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        public string Mac
        {
            get { return _mac; }
            set { _mac = value; }
        }

        /// <summary>
        /// The FieldInfo attribute supplies the text NOW() as the InsertValue for RegTime.
        /// </summary>
        [FieldInfo(InsertValue="NOW()")]
        public DateTime RegTime
        {
            get { return _regtime; }
            set { _regtime = value; }
        }

        public bool LockStatus
        {
            get { return _lockStatus; }
            set { _lockStatus = value; }
        }

        public bool ShutdownStatus
        {
            get { return _shutdownStatus; }
            set { _shutdownStatus = value; }
        }

        /// <summary>
        /// Status is the only property here with Filter=true; LockStatus and ShutdownStatus do not
        /// have it.
        /// </summary>
        [FieldInfo(Filter=true)]
        public bool Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Every field is a string, a DateTime, an int or a bool, so this shallow copy shares no
        /// mutable object with the original.
        /// </summary>
        public Device Clone()
        {
            return (Device)this.MemberwiseClone();
        }
    }
}
