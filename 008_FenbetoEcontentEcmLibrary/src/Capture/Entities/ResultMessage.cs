namespace Fenbeto.Econtent.Ecm.Library.Capture.Entities
{
    public class ResultMessage<T>
    {
        public T Message { get; set; }

        public ResultMessage(T message)
        {
            Message = message;
        }
    }
}
