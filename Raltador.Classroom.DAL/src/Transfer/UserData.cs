/*
 * Bundles a User, a Userinfo and lists of Role and Permission with the status fields of
 * BaseMessage, so they travel as one response.
 */
using System.Collections.Generic;
using Raltador.Classroom.Model.Rbac;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Transfer
{
    public class UserData : Raltador.Classroom.DAL.Base.BaseMessage
    {
        public User User { get; set; }
        public Userinfo Userinfo { get; set; }
        public List<Role> Role { get; set; }
        public List<Permission> Permission { get; set; }
    }
}
