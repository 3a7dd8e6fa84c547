using System;
using System.Linq;
using System.Threading;
using PelnoNex.Service;
using PelnoNex.Service.InterCom;
using Xunit;

namespace Tests
{
    public class SlipTests
    {
        [Fact]
        public void InterComFrameKeepsItsPayload()
        {
            var payload = new byte[] { 1, 2, 3 };
            var frame = new TransferConainter(InterComCommandCode.JSONContainer, payload).GetBytes();
            Assert.Equal(payload, new TransferConainter(frame).Data);
            int pointer = 0;
            var read = new TransferConainter(frame.Concat(frame).ToArray(), ref pointer);
            Assert.Equal(InterComCommandCode.JSONContainer, read.InterComCommand);
            Assert.Equal(payload, read.Data);
            Assert.Equal(frame.Length, pointer);
        }

        [Fact]
        public void FailedSmtpTestIsReportedAsFailed()
        {
            var test = new EmailTest { Host = "127.0.0.1", Port = ServiceProcess.FreePort(), Sender = "a@example.org", Replicants = "b@example.org", User = "u", Pass = "p" };
            bool? overall = null;
            var done = new ManualResetEvent(false);
            test.OnStateChange += (code, result, exit, state, message) => { if (exit) { overall = state; done.Set(); } };
            test.Test("Test", "Test");
            Assert.True(done.WaitOne(20000));
            Assert.False(overall);
        }
    }
}
