using System;
using System.IO;
using Facebook.Unity;
using SelbeRix.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelbeRix.Facebook.Tests
{
    // The SDK stand-in and FacebookUtils keep static state, so every test starts the game afresh.
    public class FacebookUtilsTests
    {
        public FacebookUtilsTests()
        {
            Environment.SetEnvironmentVariable("FB_USER_ID", "1001");
            FacebookUtils.Init();
        }

        private static string Output(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void InitRunsCallbackAndActivatesAppOnResumeOnly()
        {
            bool called = false;
            Assert.Contains("[FB event] ActivateApp", Output(() => FacebookUtils.Init(() => called = true)));
            Assert.True(called);
            Assert.DoesNotContain("ActivateApp", Output(() => AppHelper.OnApplicationPause(true)));
            Assert.Contains("[FB event] ActivateApp", Output(() => AppHelper.OnApplicationPause(false)));

            FB.IsInitialized = false;
            Assert.DoesNotContain("ActivateApp", Output(() => AppHelper.OnApplicationPause(false)));
        }
    }
}
