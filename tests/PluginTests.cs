using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace RiskOfNoir.Tests
{
    public class PluginTests
    {
        [Fact]
        public void StartWritesItsConfigAndGivesTheBundlesMaterialsTheGamesShader()
        {
            Host.LoadPlugin();

            var config = File.ReadAllLines(Host.ConfigFile);
            Assert.Equal(18, config.Count(line => line.StartsWith("[Noir")));
            Assert.Equal(18, config.Count(line => line == "Enabled = true"));

            var materialPaths = Host.BundlePaths().Where(path => path.EndsWith(".mat")).ToArray();
            Assert.Equal(31, materialPaths.Length);
            Assert.All(materialPaths, path => Assert.Same(Host.HGStandard, Host.Bundle.LoadAsset<Material>(path).shader));
        }
    }
}
