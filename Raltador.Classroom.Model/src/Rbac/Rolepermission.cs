/*
 * Links a Role object to a Permission object under the TableInfo name rbac_rolepermission, with
 * its own int Id. Both links are object references, not raw ids.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Rbac
{
    [TableInfo(Name="rbac_rolepermission")]
    public class Rolepermission
    {
        private int _id;
        private Role _role;
        private Permission _permission;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Role Role
        {
            get { return _role; }
            set { _role = value; }
        }

        public Permission Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }

    }
}
