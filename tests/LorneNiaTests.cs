/*
 * Checks LorneNia, which coordinates several users of one shared file through a control file
 * stored beside it with the extension .fac. The first StartFAC caller becomes Owner with write
 * access, and later callers get Read. A reader can queue with Wait, take the file over, or be
 * promoted when the owner stops. Status changes arrive through OnFACStatusChanged. Instances a and
 * b act as two users of the same file.
 */
using System;
using System.IO;
using System.Threading;
using Valneza.Utils.LorneNia;
using Xunit;

namespace Valneza.Tests
{
    public class LorneNiaTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly string file;
        readonly LorneNia a = new LorneNia(300);
        readonly LorneNia b = new LorneNia(300);

        public LorneNiaTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "shared.txt");
            File.WriteAllText(file, "v1");
        }

        public void Dispose()
        {
            // Both users are stopped even in tests where one never started or its start failed, so
            // StopFAC has to accept that.
            a.StopFAC();
            b.StopFAC();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The handler is attached before the triggering action, so a status change raised straight
        /// away is not missed.
        /// </summary>
        static ManualResetEvent WhenStatus(LorneNia fac, FAC_RES status)
        {
            ManualResetEvent seen = new ManualResetEvent(false);
            fac.OnFACStatusChanged += (sender, e) => { if (e.Status == status) seen.Set(); };
            return seen;
        }

        [Fact]
        public void FirstUserOwnsTheFileTheSecondReads()
        {
            Assert.Equal(FAC_RES.Owner, a.StartFAC(file));
            Assert.Equal(FAC_RES.Read, b.StartFAC(file));
            Assert.True(a.HasWriteAccessPermision());
            Assert.False(b.HasWriteAccessPermision());
            string owner;
            int queue;
            Assert.Equal(FAC_RES.Read, b.GetCurrentStatus(out owner, out queue));
            // The owner is reported as the domain and user name joined by a backslash.
            Assert.Equal(Environment.UserDomainName + "\\" + Environment.UserName, owner);
            Assert.Equal(0, queue);
        }

        [Fact]
        public void WaitingUserGetsTheFileWhenTheOwnerStops()
        {
            a.StartFAC(file);
            b.StartFAC(file);
            ManualResetEvent owns = WhenStatus(b, FAC_RES.Owner);
            // Wait puts b in the queue and returns Edit; the owner then sees one waiting user.
            Assert.Equal(FAC_RES.Edit, b.Wait());
            string owner;
            int queue;
            Assert.Equal(FAC_RES.Owner, a.GetCurrentStatus(out owner, out queue));
            Assert.Equal(1, queue);
            a.StopFAC();
            // Promotion arrives as an event, not as a return value, so the test waits up to 3
            // seconds for it.
            Assert.True(owns.WaitOne(3000));
            Assert.True(b.HasWriteAccessPermision());
            Assert.Equal(FAC_RES.Owner, b.GetCurrentStatus(out owner, out queue));
            Assert.Equal(0, queue);
        }

        [Fact]
        public void TakeOverRemovesTheOldOwner()
        {
            a.StartFAC(file);
            b.StartFAC(file);
            ManualResetEvent removed = WhenStatus(a, FAC_RES.Removed);
            Assert.Equal(FAC_RES.Owner, b.TakeOver());
            Assert.True(removed.WaitOne(3000));
            Assert.False(a.HasWriteAccessPermision());
        }

        [Fact]
        public void AnotherWriteInvalidatesTheVersionAndTheNewOwnerReloads()
        {
            a.StartFAC(file);
            b.StartFAC(file);
            Assert.True(b.IsValidFileVersion());
            // Moving the last write time forward is enough to make b's known version stale.
            File.SetLastWriteTime(file, DateTime.Now.AddSeconds(5));
            Assert.False(b.IsValidFileVersion());
            a.StopFAC();
            // Because the file changed after b started, b becomes owner with OwnerReload rather
            // than Owner.
            Assert.Equal(FAC_RES.OwnerReload, b.Wait());
        }

        [Fact]
        public void StaleOwnerAndStaleUsersAheadAreSkipped()
        {
            // These two are built with 3600000 instead of 300. After a 2500 ms sleep, b's Wait
            // passes over both the frozen owner and the frozen waiter queued ahead of it, and b
            // becomes owner.
            LorneNia frozen = new LorneNia(3600000);
            LorneNia frozenWaiting = new LorneNia(3600000);
            Assert.Equal(FAC_RES.Owner, frozen.StartFAC(file));
            frozenWaiting.StartFAC(file);
            Assert.Equal(FAC_RES.Edit, frozenWaiting.Wait());
            Assert.Equal(FAC_RES.Read, b.StartFAC(file));
            Thread.Sleep(2500);
            Assert.Equal(FAC_RES.Owner, b.Wait());
        }

        [Fact]
        public void ControlFileThatIsNoFACDocIsBadFormat()
        {
            // Well-formed XML whose header carries ver 0.9 is rejected with BadFormat, just like
            // text that is not XML at all.
            File.WriteAllText(file + ".fac", "<FACDoc><Header><ver>0.9</ver></Header></FACDoc>");
            Assert.Equal(FAC_RES.BadFormat, a.StartFAC(file));
            File.WriteAllText(file + ".fac", "not xml");
            string owner;
            int queue;
            Assert.Equal(FAC_RES.BadFormat, a.GetCurrentStatus(out owner, out queue));
        }

        [Fact]
        public void MissingFileIsDeleted()
        {
            // Starting on a file that does not exist reports Deleted at once; deleting a watched
            // file raises Deleted later through the event.
            Assert.Equal(FAC_RES.Deleted, b.StartFAC(Path.Combine(dir, "none.txt")));
            ManualResetEvent deleted = WhenStatus(a, FAC_RES.Deleted);
            a.StartFAC(file);
            File.Delete(file);
            Assert.True(deleted.WaitOne(3000));
        }
    }
}
