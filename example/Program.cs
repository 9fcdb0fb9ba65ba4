namespace DrunkExample
{
    public static class Program
    {
        public static void Main()
        {
            using (ExampleGame game = new ExampleGame())
                game.Run();
        }
    }
}
