/*
 * Holds one role record under the TableInfo name rbac_role: an int Id and a Name, as plain get/set
 * properties.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Rbac
{
    [TableInfo(Name="rbac_role")]
    public class Role
    {
        private int _id;
        private string _name;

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
    }
}
