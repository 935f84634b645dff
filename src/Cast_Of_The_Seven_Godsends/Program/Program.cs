/*
 * Entry point: creates Game1, runs its loop, and disposes it on exit.
 */
namespace Cast_Of_The_Seven_Godsends
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
                game.Run();
        }
    }
}
