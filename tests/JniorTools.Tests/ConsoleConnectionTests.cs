using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace JniorTools.Tests
{
    // The terminal links' receive buffer: bytes put in as a link receives them, read out by another thread.
    public class ConsoleConnectionTests
    {
        class Link : Connection
        {
            public override bool IsConnected { get { return false; } }
            public override void Connect() { }
            public override void Send(string text) { }
            public override void Send(byte[] bytes) { }
            public override void Disconnect() { }

            public object Lock { get { return _bufferLock; } }

            public void Put(int count, byte value)
            {
                PutInBuffer(Enumerable.Repeat(value, count).ToArray(), count);
            }
        }

        // Reads until count bytes came out; a read stops at the buffer's end, so it may take two.
        static byte[] Read(Link link, int count)
        {
            byte[] all = new byte[count], part = new byte[count];
            for (int n = 0; n < count; )
            {
                int got = link.ReadFromBuffer(ref part);
                Array.Copy(part, 0, all, n, Math.Min(got, count - n));
                n += got;
            }
            return all;
        }

        [Fact]
        public void AWriteEndingAtTheBufferEndIsReadOnce()
        {
            Link link = new Link();
            int capacity = link.GetBufferCapacity();
            link.Put(capacity - 10, 1);
            Read(link, capacity - 10);
            link.Put(10, 2);
            Assert.Equal(Enumerable.Repeat((byte)2, 10), Read(link, 10));
            Assert.Equal(0, link.GetBufferSize());
        }

        [Fact]
        public void DataBeyondTheRoomLeftKeepsTheUnreadBytes()
        {
            Link link = new Link();
            link.Put(1000, 1);
            for (int i = 0; i < link.GetBufferCapacity() / 4096; i++)
                link.Put(4096, 2);
            Assert.Equal(link.GetBufferCapacity() - 1, link.GetBufferSize());
            Assert.Equal(Enumerable.Repeat((byte)1, 1000), Read(link, 1000));
        }

        // The write comes after the reader found the buffer empty and before it waits, as the reader's turn
        // comes while the writer holds the lock.
        [Fact]
        public void AReaderWakesForAWriteThatCameJustBeforeItWaits()
        {
            Link link = new Link();
            int got = 0;
            Thread reader = new Thread(delegate()
            {
                byte[] part = new byte[16];
                while (got == 0)
                    got = link.ReadFromBuffer(ref part);
            }) { IsBackground = true };
            lock (link.Lock)
            {
                reader.Start();
                SpinWait.SpinUntil(() => reader.ThreadState == ThreadState.WaitSleepJoin, 2000);
                link.Put(1, 1);
            }
            Assert.True(reader.Join(2000));
        }
    }
}
