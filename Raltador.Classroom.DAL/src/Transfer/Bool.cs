/*
 * Carries the result flag and message of BaseMessage and adds no members of its own.
 */
namespace Raltador.Classroom.DAL.Transfer
{
    public class Bool : Raltador.Classroom.DAL.Base.BaseMessage
    {       
    }
}
