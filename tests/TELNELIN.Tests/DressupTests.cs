using System;
using System.IO;
using System.Linq;
using System.Threading;
using Spine;
using TELNELIN.Server;
using UnityEngine;
using Xunit;

namespace TELNELIN.Tests
{
    // The closet, the first-run gender choice, characters placed in rooms and the skeletons they are drawn with.
    public class DressupTests
    {
        [Fact]
        public void SkeletonDataComesFromTheBinaryFileOrWithItsSecondaryAnimations()
        {
            TestGame.Reset();
            var bytes = new MemoryStream();
            using (var writer = new BinaryWriter(bytes)) { writer.Write(2); writer.Write("idle"); writer.Write("walk"); }
            File.WriteAllBytes(Path.Combine(Engine.resourcesPath, "Hero.bytes"), bytes.ToArray());
            TestGame.Write("Atlas.json", "{}");
            TestGame.Write("Dance.json", "{\"animationNames\":[\"dance\"]}");
            TestGame.Write("HeroInfo.json", "{\"animationNames\":[\"idle\"],\"secondaryAnimations\":[\"Dance\"]}");
            TestGame.Write("HeroBinary.json", "{\"atlasAsset\":\"Atlas\",\"_binaryFile\":{\"file\":\"Hero\"},\"fromAnimation\":[]}");
            TestGame.Write("HeroInfoSkeleton.json", "{\"atlasAsset\":\"Atlas\",\"skeletonBinary\":\"HeroInfo\",\"fromAnimation\":[]}");

            foreach (var (asset, expected) in new[] { ("HeroBinary", "idle walk"), ("HeroInfoSkeleton", "idle dance") })
            {
                var loaded = new ManualResetEventSlim();
                string names = null;
                Resources.Load<SkeletonDataAsset>(asset).GetSkeletonData(false, data =>
                {
                    names = string.Join(" ", data.Animations.Select(a => a.Name));
                    loaded.Set();
                });
                Assert.True(loaded.Wait(TimeSpan.FromSeconds(5)), asset + " never called back");
                Assert.Equal(expected, names);
            }
        }
    }
}
