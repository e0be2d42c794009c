/*
 * Drives Player1 and Player2 through the engine loop in a small scene: ground on layer 8, a player
 * with physics, animator, sprite and four probe transforms, and an "other" light object. One
 * theory checks running, facing, jumping and the reduced speed in the air against each script's
 * keys. The other checks that holding the charge key grows the light, that releasing it shrinks
 * the light, and that touching a DamageType object logs the poof message only once. Every test
 * calls Scene first, because Scene resets the engine loop.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Platformer
{
    public class PlayerTests
    {
        /// <summary>
        /// Layer index of the ground; Scene sets the script's ground mask to 1 &lt;&lt; 8.
        /// </summary>
        const int Ground = 8;
        /// <summary>
        /// Fixed step length; expected velocities are multiples of it, for example -8 * 0.02 =
        /// -0.16 after one left tap.
        /// </summary>
        const float Frame = 0.02f;

        /// <summary>
        /// Ground at y 0 (top 0.5), the player standing on it with its probes and the other's light.
        /// </summary>
        static (GameObject player, GameObject light) Scene(Type script)
        {
            EngineLoop.Reset();
            new GameObject("ground") { layer = Ground }.AddComponent<Collider2D>().transform.localScale = new Vector3(40, 1, 1);
            var light = new GameObject("light");
            light.transform.localScale = new Vector3(2, 2, 1);
            var player = new GameObject("player");
            player.transform.position = new Vector3(0, 1.2f, 0);
            player.transform.localScale = new Vector3(1.4f, 1.4f, 1);
            player.AddComponent<Collider2D>();
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<Animator>();
            player.AddComponent<SpriteRenderer>();
            // The script type is only known at run time, so AddComponent is called through
            // reflection. The result is dynamic so that fields with the same names can be set on
            // either script.
            dynamic behaviour = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(script).Invoke(player, null);
            behaviour.ground = (LayerMask)(1 << Ground);
            behaviour.OtherCaveLight = light;
            behaviour.fallMultiplayer = 1f;
            behaviour.lowJumpMultiplayer = 2f;
            // Bottom probes sit 0.6 and ground probes 0.8 below the player's centre, at x ±0.5.
            behaviour.bottomPosLeft = Probe(player, -0.5f, -0.6f);
            behaviour.bottomPosRight = Probe(player, 0.5f, -0.6f);
            behaviour.groundPosLeft = Probe(player, -0.5f, -0.8f);
            behaviour.groundPosRight = Probe(player, 0.5f, -0.8f);
            // One step before returning lets the scripts run their first frame before any input.
            EngineLoop.Step(Frame);
            return (player, light);
        }

        /// <summary>
        /// Creates a child transform at an offset from the player, so it follows the player's
        /// moves.
        /// </summary>
        static Transform Probe(GameObject player, float x, float y)
        {
            var probe = new GameObject("probe");
            probe.transform.position = player.transform.position + new Vector3(x, y, 0);
            probe.transform.SetParent(player.transform);
            return probe.transform;
        }

        /// <summary>
        /// Holds a key for exactly one frame.
        /// </summary>
        static void Tap(KeyCode key)
        {
            Input.Press(key);
            EngineLoop.Step(Frame);
            Input.Release(key);
        }

        [Theory]
        [InlineData(typeof(Player1), KeyCode.A, KeyCode.D, KeyCode.Space, true)]
        [InlineData(typeof(Player2), KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Insert, false)]
        public void PlayerRunsFacesAndJumpsOnItsKeys(Type script, KeyCode left, KeyCode right, KeyCode jump, bool flipXFacingLeft)
        {
            var (player, _) = Scene(script);
            var body = player.GetComponent<Rigidbody2D>();
            var sprite = player.GetComponent<SpriteRenderer>();
            var animator = player.GetComponent<Animator>();

            Tap(left);
            Assert.Equal(-8 * Frame, body.velocity.x, 5);
            Assert.True(animator.GetBool("PlayRunning"));
            // The two scripts flip the sprite in opposite senses, so the expected flipX comes from
            // the theory data.
            Assert.Equal(flipXFacingLeft, sprite.flipX);
            // Velocity is zeroed so the next tap is measured from rest.
            body.velocity = new Vector2(0, 0);
            Tap(right);
            Assert.Equal(8 * Frame, body.velocity.x, 5);
            Assert.Equal(!flipXFacingLeft, sprite.flipX);
            body.velocity = new Vector2(0, 0);

            Tap(jump);
            // A jump sets the vertical velocity to 6 and leaves the scale unchanged.
            Assert.Equal(6, body.velocity.y, 5);
            Assert.Equal(1.4f, player.transform.localScale.x);
            Assert.True(animator.GetBool("PlayJump"));
            EngineLoop.Step(Frame);
            // PlayJump lasts one frame and is cleared on the next step.
            Assert.False(animator.GetBool("PlayJump"));
            var rising = body.velocity.y;
            Tap(jump);
            // While rising, tapping jump changes the velocity by one plain gravity step only.
            Assert.Equal(rising + Physics2D.gravity.y * Frame, body.velocity.y, 4);
            rising = body.velocity.y;
            EngineLoop.Step(Frame);
            // Without the key held, the drop is larger by gravity * 0.02², that is gravity *
            // 0.0204 instead of gravity * 0.02.
            Assert.Equal(rising + Physics2D.gravity.y * (Frame + Frame * Frame), body.velocity.y, 4);
            Tap(left);
            // In the air the horizontal speed is half, 4 instead of 8, and the sprite keeps facing
            // right.
            Assert.Equal(-4 * Frame, body.velocity.x, 5);
            Assert.Equal(!flipXFacingLeft, sprite.flipX);
        }

        [Theory]
        [InlineData(typeof(Player1), KeyCode.S)]
        [InlineData(typeof(Player2), KeyCode.DownArrow)]
        public void PlayerChargesTheOtherLightAndIsPoofedOnce(Type script, KeyCode charge)
        {
            var (player, light) = Scene(script);
            light.transform.localScale = new Vector3(2.1f, 2.1f, 1);
            Input.Press(charge);
            EngineLoop.Step(Frame);
            EngineLoop.Step(Frame);
            // Two held frames grow the light by 0.0018 and then by 0.0026.
            Assert.Equal(2.1f + 0.0018f + 0.0026f, light.transform.localScale.x, 4);
            Assert.True(player.GetComponent<Animator>().GetBool("HoldingCharge"));
            Input.Release(charge);
            for (var i = 0; i < 10; i++)
                EngineLoop.Step(Frame);
            // After release, ten frames shrink the light from about 2.1044 to 1.9844.
            Assert.Equal(1.9844f, light.transform.localScale.x, 4);
            Assert.False(player.GetComponent<Animator>().GetBool("HoldingCharge"));

            // Console output is captured so the poof message can be counted, and restored in the
            // finally block.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                var monster = new GameObject("monster");
                monster.AddComponent<Collider2D>();
                monster.AddComponent<DamageType>();
                // At x 1.2 the monster overlaps the player. Moving it away and back gives a second
                // contact.
                monster.transform.position = new Vector3(1.2f, 1.2f, 0);
                EngineLoop.Step(Frame);
                Assert.True(player.GetComponent<Animator>().GetBool("PlayPoof"));
                monster.transform.position = new Vector3(10, 1.2f, 0);
                EngineLoop.Step(Frame);
                monster.transform.position = new Vector3(1.2f, 1.2f, 0);
                EngineLoop.Step(Frame);
            }
            finally
            {
                Console.SetOut(console);
            }
            // Two contacts produce exactly one logged line.
            Assert.Equal(new[] { "you got poofed" }, log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
