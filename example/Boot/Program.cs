// The start: does the host's part (server stand-in, the boot scene's root objects, frames).
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("The boot scene is not joined yet.");
        return 1;
    }
}
