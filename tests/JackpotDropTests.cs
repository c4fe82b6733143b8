// A jackpot drop from the game server plays the win sequence in the game scene.
using System;
using TMPro;
using UnityEngine;
using Xunit;

public class JackpotDropTests
{
    [Fact]
    public void DropPlaysTheWinSequenceAndResetsTheChains()
    {
        Game.LogIn();
        var anim = Game.Find<JackpotAnimController>();
        int started = 0, ended = 0;
        // The animation events are static, so counting handlers are removed in finally. The counts
        // also show that the sequence starts and ends only once.
        Action onStart = () => started++, onEnd = () => ended++;
        JackpotAnimController.AnimationStarted += onStart;
        JackpotAnimController.AnimationEnded += onEnd;
        try
        {
            bool hidden = false;
            var printed = Game.Printed(() =>
            {
                // The ten-character ticket is masked down to its last three characters:
                // "ABCDEFGHIJ" becomes seven stars followed by "HIJ". The type "Gold" is shown in
                // lower case, and 1234.5 is shown as "1234.50".
                Server.Post("/drop-jackpot", "{\"ticketId\":\"ABCDEFGHIJ\",\"jackpotAmount\":1234.5,\"jackpotType\":\"Gold\"}");
                Assert.True(Engine.Until(() => started == 1));
                // The hide flag is read while the animation is still running, because it is
                // expected to be cleared again afterwards.
                hidden = Engine.Get<bool>(Game.Find<GameInfoManager>(), "_hideOnJackpotAnimate");
                Assert.True(Engine.Until(() => ended == 1, 15));
            });

            Assert.True(hidden, "pre-game panels hidden while it runs");
            Assert.Equal("*******HIJ", Engine.Get<TMP_Text>(anim, "_ticketIDText").text);
            var amount = Engine.Get<TMP_Text>(anim, "_amountText");
            Assert.Equal("1234.50", amount.text);
            Assert.Equal(Scenes.Gold, amount.color);
            Assert.Equal("gold", Engine.Get<TMP_Text>(anim, "_jackpotTypeText").text);
            foreach (var sound in new[] { "BellComingDown", "JackpotDials", "GoldWin", "PageFlip", "BellExplosion" })
                Assert.Contains("Sound: " + sound, printed);
            foreach (var side in new[] { "_leftWeightChain", "_rightWeightChain" })
            {
                var chain = Engine.Get<WeightChain>(anim, side);
                // After the reset each chain's cut joint equals its joint count and every link is
                // active again, so the next drop starts from whole chains.
                Assert.Equal(Engine.Get<Vector3[]>(chain, "_joints").Length, Engine.Get<int>(chain, "_cutJoint"));
                Assert.All(Engine.Get<Transform[]>(chain, "_chainLinks"), link => Assert.True(link.gameObject.activeSelf));
            }
            // Extra frames after the end show that neither event fires a second time.
            Engine.Frames(5);
            Assert.Equal(1, started);
            Assert.Equal(1, ended);
        }
        finally
        {
            JackpotAnimController.AnimationStarted -= onStart;
            JackpotAnimController.AnimationEnded -= onEnd;
        }
    }
}
