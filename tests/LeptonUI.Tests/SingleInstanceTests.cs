/*
 * Checks that, of two SingleInstance objects sharing a fresh Guid, only the first is the first
 * instance, and that sending with no listener does not throw.
 */
using System;
using WinLep.Common;
using Xunit;

namespace LeptonUI.Tests
{
    public class SingleInstanceTests
    {
        [Fact]
        public void SecondLaunch_IsNotTheFirstInstanceAndSendsQuietlyWithNobodyListening()
        {
            var id = Guid.NewGuid();
            using (var first = new SingleInstance(id))
            {
                var second = new SingleInstance(id);

                Assert.True(first.IsFirstInstance());
                Assert.False(second.IsFirstInstance());
                second.SendMessage("a.jpg");
            }
        }
    }
}
