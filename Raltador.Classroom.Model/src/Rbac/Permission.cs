/*
 * Holds one permission record under the TableInfo name rbac_permission, with Name, MenuName, Url,
 * Img, Type and a Sort order. ParentId is a nullable int, so it can hold an id or null, unlike the
 * non-nullable Id. The properties are plain and raise no change notification.
 */
using System;
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Rbac
{
    [TableInfo(Name="rbac_permission")]
    public class Permission
    {
        private int _id;
        private string _name;
        private string _menuName;
        private int? _parentId;
        private string _url;
        private string _img;
        private string _type;
        private int _sort;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string MenuName
        {
            get { return _menuName; }
            set { _menuName = value; }
        }

        public int? ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string Img
        {
            get { return _img; }
            set { _img = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Sort is a plain int and defaults to 0 when unset.
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }
    }
}
