/*
 * Links a User object to a Role object under the TableInfo name rbac_userrole, with its own int
 * Id. Both links are object references.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Rbac
{
    [TableInfo(Name="rbac_userrole")]
    public class Userrole
    {
        private int _id;
        private User _user;
        private Role _role;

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

        public Role Role
        {
            get { return _role; }
            set { _role = value; }
        }
    }
}
