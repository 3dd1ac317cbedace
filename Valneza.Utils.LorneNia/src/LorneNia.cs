using System;
using System.IO;
using System.Threading;
using System.Timers;
using System.Xml;

namespace Valneza.Utils.LorneNia {
	/// <summary>
	/// Shared access to one file: its owner edits it, the others read it or wait in a queue, all
	/// through the control file "name.fac" beside it.
	/// </summary>
	public class LorneNia : ILorneNiaInterface {
		// A user not refreshed for this many intervals is stale.
		const int staleIntervals = 3;
		LorneNiaTimer timer;
		string fileName;
		string facFileName;
		FACUser user;
		FAC_RES status;
		FAC_RES? lastRes;
		bool changed;
		string ownerName;
		string ownerID;
		int queueLength;

		public event FACStatusChanged OnFACStatusChanged;

		public LorneNia() : this( 5000 ) {
		}

		public LorneNia( double refreshInterval ) {
			timer = new LorneNiaTimer( this );
			timer.Interval = refreshInterval;
			timer.Elapsed += new ElapsedEventHandler( OnTimer );
		}

		public FAC_RES StartFAC( string fullFileName ) {
			fileName = Path.GetFullPath( fullFileName );
			facFileName = fileName + ".fac";
			user = new FACUser( TimeSpan.Zero, File.GetLastWriteTime( fileName ) );
			timer.Start();
			return Run( delegate( FACDoc doc, FACUser owner, FACUsersQueue queue ) {
				return owner == null ? BecomeOwner( doc, queue ) : ( status = FAC_RES.Read );
			} );
		}

		public void StopFAC() {
			timer.Stop();
			lock ( timer ) {
				Update( delegate( FACDoc doc, FACUser owner, FACUsersQueue queue ) {
					if ( owner != null && owner.ID == user.ID ) {
						doc.RemoveOwner();
					}
					LeaveQueue( queue );
					return status = FAC_RES.Read;
				} );
			}
		}

		public FAC_RES GetCurrentStatus( out string ownerName, out int queueLength ) {
			FAC_RES res = Run( Refresh );
			ownerName = this.ownerName;
			queueLength = this.queueLength;
			return res;
		}

		public bool IsValidFileVersion() {
			return File.GetLastWriteTime( fileName ) == user.FileWrTime;
		}

		public bool HasWriteAccessPermision() {
			return status == FAC_RES.Owner || status == FAC_RES.OwnerReload;
		}

		public FAC_RES Wait() {
			return Run( delegate( FACDoc doc, FACUser owner, FACUsersQueue queue ) {
				if ( queue.GetUserPosition( user ) < 0 ) {
					queue.Add( user );
				}
				status = FAC_RES.Edit;
				return Refresh( doc, owner, queue );
			} );
		}

		public FAC_RES TakeOver() {
			return Run( delegate( FACDoc doc, FACUser owner, FACUsersQueue queue ) {
				return BecomeOwner( doc, queue );
			} );
		}

		static void OnTimer( object sender, ElapsedEventArgs e ) {
			LorneNiaTimer t = (LorneNiaTimer)sender;
			if ( t.inService ) {
				return;
			}
			t.inService = true;
			try {
				lock ( t ) {
					if ( t.Enabled ) {
						t.lorneNia.Run( t.lorneNia.Refresh );
					}
				}
			} finally {
				t.inService = false;
			}
		}

		/// <summary>
		/// One tick: the owner refreshes itself or sees it was removed; a queued user refreshes its
		/// entry and takes the file over when no live owner and no live user is ahead of it.
		/// </summary>
		FAC_RES Refresh( FACDoc doc, FACUser owner, FACUsersQueue queue ) {
			if ( status == FAC_RES.Owner || status == FAC_RES.OwnerReload ) {
				if ( owner != null && owner.ID != user.ID ) {
					return status = FAC_RES.Removed;
				}
				user.UpdateTime = DateTime.Now;
				user.FileWrTime = File.GetLastWriteTime( fileName );
				doc.SetOwner( user );
				return status = FAC_RES.Owner;
			}
			if ( status == FAC_RES.Edit ) {
				int pos = queue.GetUserPosition( user );
				if ( pos < 0 ) {
					return status = FAC_RES.Removed;
				}
				user.UpdateTime = DateTime.Now;
				queue[pos] = user;
				if ( owner == null && queue.FindIndex( IsLive ) == pos ) {
					queue.RemoveRange( 0, pos );
					return BecomeOwner( doc, queue );
				}
			}
			return status;
		}

		FAC_RES BecomeOwner( FACDoc doc, FACUsersQueue queue ) {
			LeaveQueue( queue );
			user.UpdateTime = DateTime.Now;
			doc.SetOwner( user );
			status = File.GetLastWriteTime( fileName ) == user.FileWrTime ? FAC_RES.Owner : FAC_RES.OwnerReload;
			return status;
		}

		void LeaveQueue( FACUsersQueue queue ) {
			int pos = queue.GetUserPosition( user );
			if ( pos >= 0 ) {
				queue.RemoveAt( pos );
			}
		}

		bool IsLive( FACUser us ) {
			// The control file keeps whole seconds, hence the extra second.
			TimeSpan maxAge = TimeSpan.FromMilliseconds( staleIntervals * timer.Interval + 1000 );
			return us.UpdateTime - us.HostTimeOffs >= DateTime.Now - user.HostTimeOffs - maxAge;
		}

		/// <summary>
		/// Update under the lock, stopping the timer when the file is gone and raising
		/// OnFACStatusChanged when the status, the owner or the queue's length changed.
		/// </summary>
		FAC_RES Run( Func<FACDoc, FACUser, FACUsersQueue, FAC_RES> change ) {
			lock ( timer ) {
				FAC_RES res = Update( change );
				if ( res == FAC_RES.Deleted ) {
					timer.Stop();
				}
				if ( res != lastRes || changed ) {
					lastRes = res;
					changed = false;
					if ( OnFACStatusChanged != null ) {
						OnFACStatusChanged( this, new FACEventArgs( res, ownerName, ownerID, queueLength ) );
					}
				}
				return res;
			}
		}

		/// <summary>
		/// Reads the control file with it opened exclusively, drops a stale owner, applies the
		/// change and writes the file back.
		/// </summary>
		FAC_RES Update( Func<FACDoc, FACUser, FACUsersQueue, FAC_RES> change ) {
			if ( !File.Exists( fileName ) ) {
				return FAC_RES.Deleted;
			}
			for ( int tries = 1; ; tries++ ) {
				try {
					FAC_RES res;
					using ( FileStream fs = new FileStream( facFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None ) ) {
						FACDoc doc;
						if ( fs.Length == 0 ) {
							doc = new FACDoc( fileName );
						} else {
							doc = new FACDoc();
							try {
								doc.Load( fs );
							} catch ( XmlException ) {
								return FAC_RES.BadFormat;
							}
							XmlNode ver = doc.SelectSingleNode( "/FACDoc/Header/ver" );
							if ( ver == null || ver.InnerText != FACDoc.Version ) {
								return FAC_RES.BadFormat;
							}
						}
						FACUser owner = doc.GetOwner();
						if ( owner != null && !IsLive( owner ) ) {
							doc.RemoveOwner();
							owner = null;
						}
						FACUsersQueue queue = doc.GetUsersQueue() ?? new FACUsersQueue();
						res = change( doc, owner, queue );
						doc.SetUsersQueue( queue );
						owner = doc.GetOwner();
						string newOwnerID = owner == null ? null : owner.ID;
						changed |= newOwnerID != ownerID || queue.Count != queueLength;
						ownerID = newOwnerID;
						ownerName = owner == null ? null : owner.Name;
						queueLength = queue.Count;
						fs.SetLength( 0 );
						doc.Save( fs );
					}
					user.HostTimeOffs = DateTime.Now - File.GetLastWriteTime( facFileName );
					return res;
				} catch ( IOException ) {
					if ( tries == 20 ) {
						return FAC_RES.Error;
					}
					Thread.Sleep( 50 );
				} catch ( UnauthorizedAccessException ) {
					return FAC_RES.Error;
				}
			}
		}
	}
}
