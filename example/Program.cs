namespace DrunkExample
{
    public static class Program
    {
        /// <summary>
        /// "--debug" shows the FPS counter and the console lines.
        /// </summary>
        public static void Main(string[] args)
        {
            using (ExampleGame game = new ExampleGame(System.Array.IndexOf(args, "--debug") >= 0))
                game.Run();
        }
    }
}
