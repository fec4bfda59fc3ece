namespace Fenvaza.Simulator.Common
{
    /// <summary>
    /// Class that adds generic data support to some standard args.
    /// </summary>
    /// <typeparam name="T">Type of data</typeparam>
    public class EventArgs<T> : System.EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }
        
        public T Data { get; set; }
    }
}
