namespace Raltador.Classroom.DAL.Transfer_
{
    public class Bool : Raltador.Classroom.DAL.Base.BaseMessage
    {       
    }
}
