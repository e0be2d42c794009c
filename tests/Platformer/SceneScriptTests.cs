/*
 * Checks the smaller scene scripts by stepping the engine loop with fixed time steps. It covers
 * the delayed rise of MonsterMoveUp, the steady rise of moveUp, the platforms spawnPlatforms
 * places along the line it draws with Handles, and the scene loading and quitting done by the menu
 * components.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Platformer
{
    public class SceneScriptTests
    {
        [Fact]
        public void MonsterRisesAfterASecondAndPausesWhenReset()
        {
            EngineLoop.Reset();
            var monster = new GameObject("monster").AddComponent<MonsterMoveUp>();
            monster.chargeSpeed = 2;
            var heights = new List<float>();
            for (var frame = 0; frame < 12; frame++)
            {
                EngineLoop.Step(0.25f);
                heights.Add(monster.transform.position.y);
            }
            // For the first second (four steps of 0.25) the monster stays still. It then rises by
            // chargeSpeed * 0.25 = 0.5 per step for five steps and holds at 2.5.
            Assert.Equal(new[] { 0, 0, 0, 0, 0.5f, 1, 1.5f, 2, 2.5f, 2.5f, 2.5f, 2.5f }, heights);
        }

        [Fact]
        public void MoveUpRisesEveryFrame()
        {
            EngineLoop.Reset();
            var riser = new GameObject("riser").AddComponent<moveUp>();
            for (var frame = 0; frame < 3; frame++)
                EngineLoop.Step(0.5f);
            // Three steps of 0.5 seconds must total a rise of 0.15.
            Assert.Equal(0.15f, riser.transform.position.y, 5);
        }

        /// <summary>
        /// Records only instantiated copies, found by the "(Clone)" suffix, so the template
        /// platform is not counted. The list is static and is cleared by the test that uses it.
        /// </summary>
        class Placed : MonoBehaviour
        {
            public static readonly List<Transform> Copies = new List<Transform>();

            void Awake()
            {
                if (gameObject.name.EndsWith("(Clone)"))
                    Copies.Add(transform);
            }
        }

        [Fact]
        public void SpawnerPlacesPlatformsAlongTheDrawnPath()
        {
            EngineLoop.Reset();
            Placed.Copies.Clear();
            var spawner = new GameObject("spawner").AddComponent<spawnPlatforms>();
            spawner.leftAncor = new GameObject("left");
            spawner.leftAncor.transform.position = new Vector3(-2, 1, 0);
            spawner.RightAncor = new GameObject("right");
            spawner.RightAncor.transform.position = new Vector3(3, 1.8f, 0);
            spawner.platform = new GameObject("platform");
            spawner.platform.AddComponent<Placed>();
            EngineLoop.Step(0.02f);

            var path = UnityEditor.Handles.lastPolyLine;
            // The spawner makes 100 copies, and each one sits at the matching point of the last
            // drawn polyline.
            Assert.Equal(100, Placed.Copies.Count);
            Assert.Equal(path.Select(p => (p.x, p.y)), Placed.Copies.Select(p => (p.position.x, p.position.y)));
            Assert.Equal((-2f, 1f), (path[0].x, path[0].y));
            // The anchor nearer the spawner (the left one, at y 1) counts as highest at first.
            Assert.InRange(path[1].y, 2.2f, 2.8f);
            Assert.All(path.Skip(1), point => Assert.InRange(point.x, -5f, 5f));
            // Each point after the first is 1.2 to 1.8 higher than the one before it.
            Assert.All(path.Skip(1).Zip(path.Skip(2)), pair => Assert.InRange(pair.Second.y - pair.First.y, 1.2f, 1.8f));
            Assert.All(Placed.Copies, copy => Assert.InRange(copy.localScale.x, 0.6f, 1f));
        }

        [Fact]
        public void MenusLoadScenesAndQuit()
        {
            EngineLoop.Reset();
            var ui = new GameObject("ui");
            var loaded = new List<int>();
            var quit = false;
            // Local handlers are used so they can be removed in the finally block, because both
            // events are static and outlive the test.
            void OnLoaded(Scene scene) => loaded.Add(scene.buildIndex);
            void OnQuit() => quit = true;
            SceneManager.sceneLoaded += OnLoaded;
            Application.quitting += OnQuit;
            try
            {
                ui.AddComponent<LoadLvl>().LoadByIndex(3);
                // Retry reloads the active scene, so index 3 is loaded a second time.
                ui.AddComponent<GameOverUI>().Retry();
                ui.GetComponent<GameOverUI>().Quit();
            }
            finally
            {
                SceneManager.sceneLoaded -= OnLoaded;
                Application.quitting -= OnQuit;
            }
            Assert.Equal(new[] { 3, 3 }, loaded);
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            Assert.True(quit);
        }
    }
}
