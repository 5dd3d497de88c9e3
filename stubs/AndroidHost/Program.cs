// Stand-in for the Android head (Application.cs and MainActivity.cs): the start comes in a later step.
namespace AndroidHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
