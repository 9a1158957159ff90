using Triglav.Player;
using UnityEngine;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>
    /// Drives the scenes the program runs (player/) with its typed commands.
    /// </summary>
    public abstract class GameTestBase : TestBase
    {
        protected GameTestBase()
        {
            Game.register();
        }

        /// <summary>Starts a scene (Boot when null) and returns what the program prints.</summary>
        protected string start(string scene = null)
        {
            return Game.start(scene);
        }

        /// <summary>A new run of the program on the same PlayerPrefs file, from Boot.</summary>
        protected string restart()
        {
            Engine.Reset();
            resetGameStatics();
            Game.register();
            return start();
        }

        /// <summary>One typed command; the game must log no error meanwhile.</summary>
        protected string cmd(string line)
        {
            string printed = Game.command(line);
            Assert.DoesNotContain("error", printed);
            return printed;
        }

        /// <summary>From Boot: makes a character in the first slot and starts it on the base floor.</summary>
        protected void playNewCharacter()
        {
            start();
            cmd("click CharacterSelect/Slots/Slot1");
            cmd("click CharacterSelect/Slots/Slot1");
            cmd("click CharacterSelect/CharacterPanel/Start");
            cmd("wait 3");
            Assert.NotNull(PlayerController.instance);
        }

        public override void Dispose()
        {
            Assert.Empty(Engine.exceptions);
            base.Dispose();
        }
    }
}
