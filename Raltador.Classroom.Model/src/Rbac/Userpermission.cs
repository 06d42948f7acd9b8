/*
 * Links a User object to a Permission object under the TableInfo name rbac_userpermission, with
 * its own int Id. It sits alongside the role-based links in Rolepermission.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Rbac
{
    [TableInfo(Name="rbac_userpermission")]
    public class Userpermission
    {
        private int _id;
        private User _user;
        private Permission _permission;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

        public Permission Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }

    }
}
