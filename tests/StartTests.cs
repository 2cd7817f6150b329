/*
 * Checks the launch path and the anti-tamper exits: the start and auth scenes lead to the menu
 * with the screen settings and nickname applied, and a non-genuine build or a detection makes the
 * application quit.
 */
using UnityEngine;
using Xunit;

namespace Tests {
    public class StartTests {
        [Fact]
        public void StartGoesThroughSignInToTheMenu() {
            // After 1 s only the start and auth scenes have loaded. The menu follows once the 2 s
            // auth wait has passed.
            Play p = new Play().Run("wait 1");
            Assert.False(Screen.autorotateToPortrait);
            Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
            Assert.Equal(new[] { "scene start", "scene auth" }, p.log.ToArray());
            Assert.Contains(p.Text("authCanvas/phrase"), Play.One<authManager>().phrases);
            p.Run("wait 1.5");
            Assert.Equal("scene menu", p.log[p.log.Count - 1]);
            Assert.Equal(System.Environment.UserName, Globals.nickname);
        }

        [Fact]
        public void AntiTamperQuitsABuildThatIsNotGenuine() {
            Play p = new Play(false);
            // Set between Play(false) and Start, so the check already sees a non-genuine build at
            // launch.
            Application.genuine = false;
            p.Start().ToMenu();
            Assert.True(Application.quitting);
            Assert.True(p.game.ended);
        }

        [Fact]
        public void AntiTamperQuitsOnDetection() {
            Play p = new Play().ToMenu();
            Assert.False(Application.quitting);
            // DetectSmth starts the quit path from a running menu.
            p.Run("call ACManager DetectSmth", "wait 0.1");
            Assert.True(Application.quitting);
        }
    }
}
