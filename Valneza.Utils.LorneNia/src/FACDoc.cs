/*
 * Holds a control file as an XML document whose FACDoc root carries a Header with format version
 * and file name, an optional Owner entry and an optional Queue of User entries in waiting order.
 * Owner and queue entries are written by SetUser and read back by GetUser, which turn a FACUser
 * into child elements and back. Most methods re-select the root from the document first, so they
 * act on whatever content the document holds now, not only on the tree built by the file-name
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Collections;

namespace Valneza.Utils.LorneNia {
	class FACDoc : XmlDocument {
		/// <summary>
		/// Written into each new header as "ver"; static, so shared by all instances.
		/// </summary>
		static string version = "1.0";
		/// <summary>
		/// Only the name part of this path, without directory, is stored in the header.
		/// </summary>
		string fileName;
		XmlNode root;

		internal static string Version {
			get {
				return version;
			}
		}

		internal FACDoc() {
		}

		/// <summary>
		/// Builds a fresh document in a fixed order: declaration, then root, then header, because
		/// XmlDocument accepts the declaration only as the first node.
		/// </summary>
		internal FACDoc( string controlledFileName ) {
			fileName = controlledFileName;
			this.AppendChild( this.CreateXmlDeclaration( "1.0", "utf-8", null ) );
			root = this.CreateElement( "FACDoc" );
			this.AppendChild( root );
			GenerateHeader();
		}

        /* OWNER */

        /// <summary>
        /// Get Owner Data
        /// </summary>
        /// <returns>owner FACUser object or null if no owner data</returns>
        internal FACUser GetOwner() {
            root = SelectSingleNode("/FACDoc");
			// Returns null both when no Owner element exists and when GetUser cannot parse it.
			XmlNode ownerNode = root.SelectSingleNode("Owner");
            if (ownerNode != null) {
                return GetUser(ownerNode);
            }
            return null;
        }

        /// <summary>
        /// Set Owner
        /// </summary>
        /// <param name="us">owner to set</param>
        internal void SetOwner(FACUser us) {
            // Clearing first keeps at most one Owner element; a null argument just leaves the file
            // without an owner.
            this.RemoveOwner();
            if (us != null) {
                root = SelectSingleNode("/FACDoc");
                SetUser(us, root, "Owner");
            } else {
                this.RemoveOwner();
            }
        }

        /// <summary>
        /// Remove Owner from control file
        /// </summary>
        internal void RemoveOwner() {
            root = SelectSingleNode("/FACDoc");
            XmlNode ownerNode = root.SelectSingleNode("Owner");
            if (ownerNode != null) {
                root.RemoveChild(ownerNode);
            }
        }

        /* QUEUE */

        /// <summary>
        /// Get Queue from control file
        /// </summary>
        /// <returns>FACUsers FIFO queue object or null if the queue is empty</returns>
        internal FACUsersQueue GetUsersQueue() {
            FACUsersQueue usQ = new FACUsersQueue();
            XmlNodeList usersNodes = SelectNodes("/FACDoc/Queue/User");
            FACUser us;
            foreach (XmlNode userNode in usersNodes) {
                us = GetUser(userNode);
                if (us != null) {
                    usQ.Add(us);
                }
            }
			// Returns null rather than an empty queue when there are no entries or none could be
			// parsed, so callers must check for null.
			if (usQ.Count > 0) {
				return usQ;
			} else {
				return null;
			}
        }

        /// <summary>
        /// Save users queue to control file
        /// </summary>
        /// <param name="usQ">users queue</param>
        internal void SetUsersQueue(FACUsersQueue usQ) {
            // Because the whole queue is removed first, the lookup below finds nothing and a new
            // Queue is built; an empty list leaves no Queue element at all.
            this.RemoveWholeQueue();
            if (usQ.Count > 0) {
                root = SelectSingleNode("/FACDoc");
                XmlNode queueNode = root.SelectSingleNode("Queue");
                if (queueNode == null) {
                    queueNode = CreateElement("Queue");
                } else {
                    queueNode.RemoveAll();
                }
                // Users are appended in list order, so reading them back with SelectNodes keeps
                // the FIFO order.
                foreach (FACUser us in usQ) {
                    SetUser(us, queueNode, "User");
                }
                root.AppendChild(queueNode);
            }
        }

		/// <summary>
		/// Remove User from Waiting Queue in control file
		/// </summary>
		internal void RemoveUserFromQueue( FACUser us ) {
			root = SelectSingleNode( "/FACDoc" );
			XmlNode queueNode = root.SelectSingleNode( "Queue" );

			if ( queueNode != null ) {
				// Matches a User whose Guid child text equals the ID; only the first match is
				// removed.
				string XPath = "User[Guid='" + us.ID + "']";
				XmlNode userNode = queueNode.SelectSingleNode( XPath );
				if ( userNode != null ) {
					queueNode.RemoveChild( userNode );
				}
			}
			// Drops the Queue once its last user is gone, matching SetUsersQueue, which writes no
			// Queue for an empty list.
			queueNode = root.SelectSingleNode( "Queue" );
			if ( queueNode != null && queueNode.ChildNodes.Count == 0 ) {
				root.RemoveChild( queueNode );
			}
		}

		/// <summary>
		/// Remove whole Users Queue from control file
		/// </summary>
		private void RemoveWholeQueue() {
			root = SelectSingleNode("/FACDoc");
			XmlNode queueNode = root.SelectSingleNode("Queue");
			if ( queueNode != null ) {
				root.RemoveChild( queueNode );
			} 
		}

		/// <summary>
		/// Needs root and fileName already set; it is called only from the file-name constructor.
		/// FileInfo.Name keeps just the last path part, e.g. "C:\data\plan.xls" gives "plan.xls".
		/// </summary>
		private void GenerateHeader() {
			XmlElement header = CreateElement( "Header" );
			AddElement( header, "ver", FACDoc.version);
			AddElement( header, "fname", new FileInfo( fileName ).Name );
			root.AppendChild( header );
		}

        /// <summary>
        /// Falls back to the current local time when there is no Header.
        /// </summary>
        private DateTime GetControlledWrTime() {
            root = SelectSingleNode("/FACDoc");
			XmlNode headerNode = root.SelectSingleNode("Header");
            if (headerNode != null) {
                return Convert.ToDateTime(headerNode.SelectSingleNode("fileWrTime").InnerText);
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Get User from control file
        /// </summary>
        /// <param name="userNode">XmlNode of user</param>
        /// <returns>user object or null if user not found</returns>
        private FACUser GetUser(XmlNode userNode) {
			// A missing child makes SelectSingleNode return null, and a bad value makes a
			// conversion throw; either exception is caught so one malformed entry yields null.
			try {
				string userName = userNode.SelectSingleNode("Name").InnerText;
				string userGuid = userNode.SelectSingleNode("Guid").InnerText;
				TimeSpan hostTimeOffs = new TimeSpan(0, 0, Convert.ToInt32(userNode.SelectSingleNode("hostTimeOffs").InnerText));
				DateTime updateTimeLocal = Convert.ToDateTime(userNode.SelectSingleNode("updateTime").InnerText);
				// The stored time excludes the host offset, which is added back here: "30" and
				// "10:00:00" give an UpdateTime of 10:00:30.
				DateTime updateTime = updateTimeLocal + hostTimeOffs;
				DateTime fileWrTime = Convert.ToDateTime(userNode.SelectSingleNode("fileWrTime").InnerText);
				return new FACUser(userName, userGuid, hostTimeOffs, updateTime, fileWrTime);
			} catch (Exception) { return null; }
        }

        /// <summary>
        /// Set User to Owner or to Queue
        /// </summary>
		private void SetUser(FACUser us, XmlNode parentNode, string userName) {
			// userName is the element name, "Owner" or "User", not the person's name.
			XmlElement userElement = this.CreateElement(userName);
			this.AddElement(userElement, "Name", us.Name);
			this.AddElement(userElement, "Guid", us.ID);
			// Math.Round rounds halves to even, so 2.6 s is stored as "3" and 2.5 s as "2".
			this.AddElement(userElement, "hostTimeOffs", Math.Round(us.HostTimeOffs.TotalSeconds).ToString());
			// Inverse of GetUser: subtracting the offset here lets reading add it back.
			DateTime updTimeFromHost = us.UpdateTime - us.HostTimeOffs;
			// DateTime.ToString and Convert.ToDateTime both use the current culture's format, and
			// fractions of a second are not written.
			this.AddElement(userElement, "updateTime", updTimeFromHost.ToString());
			this.AddElement(userElement, "fileWrTime", us.FileWrTime.ToString());

			parentNode.AppendChild(userElement);
		}

		private void AddElement(XmlNode parentNode, string childName, string childValue) {
			XmlElement elem = CreateElement(childName);
			elem.AppendChild( CreateTextNode( childValue ) );
			parentNode.AppendChild(elem);
		}
		
	}
}
