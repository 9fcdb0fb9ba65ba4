using DrunkExample;
using DrunkLib.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrunkLib.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TitleStartGoesThroughTheLoadingScreenToTheMenu()
        {
            using (ExampleRunner run = new ExampleRunner())
            {
                Assert.Equal(ExampleGame.TitleState, run.Active);
                run.Screenshot("/tmp/title.png");
                run.Press(Buttons.Start);
                run.RunUntil(() => run.Game.DrunkGameStateManager.isSwitchingState);
                run.Frames(30);
                run.Screenshot("/tmp/loading.png");
                run.SwitchTo(ContentEnums.STARTMENU);
                run.Frames(5);
                run.Screenshot("/tmp/menu.png");
            }
        }
    }
}
