/*
 * Tracks which card readers are present and raises add, remove, completion and status events for
 * them. Local readers arrive per instance through the two PerformReaders overloads. These compare
 * each instance's reader set with the last one, keep a global map of readers by key and the latest
 * ReaderState for each reader, and report under the connection index "LOCAL". RemReaders drops the
 * readers and instances that belong to one connection handler. FireElement and FireList separately
 * keep per-connection virtual lists, keyed by virtual_index, and report under the given connection
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using mivevio.reader.api.Model;
using PelnoNex.Service.InterCom;

namespace PelnoNex.Service {
    class ReaderFinder {
        internal bool Loaded;

        internal delegate void OnAddOrRemoveReaderDelegate(ExtReaderList Entry, string ConnectionIndex);
        internal delegate void OnFinderCompletedDelegate(int NewReaders, int RemoveReaders, int ReadersCount, string ConnectionIndex);

        public delegate void OnReaderStatusChangeEventDelegate(string handler, string instance_index, ReaderState state);

        /// <summary>
        /// Local readers of all instances, keyed by reader key. If two instances report the same
        /// key, only the entry written last is kept.
        /// </summary>
        private Dictionary<string, ExtReaderList> mAvReaders = new Dictionary<string, ExtReaderList>();

        /// <summary>
        /// Forces OnFinderCompleted on the first InstanceState report even when nothing changed.
        /// Any report that raises completion clears it.
        /// </summary>
        bool _PCSCFirst = true;

        /// <summary>
        /// Latest ReaderState for each reader key. Entries are dropped when their reader is
        /// removed.
        /// </summary>
        Dictionary<string, mivevio.reader.api.Model.ReaderState> mReaderStates = new Dictionary<string, mivevio.reader.api.Model.ReaderState>();
        /// <summary>
        /// For each instance index, the readers last reported for it. This is the baseline that the
        /// InstanceState overload compares against.
        /// </summary>
        Dictionary<string, Dictionary<string, ExtReaderList>> mRRIReaders = new Dictionary<string, Dictionary<string, ExtReaderList>>();
        /// <summary>
        /// Maps an instance index to its connection handler, so that RemReaders can find and drop
        /// the instance baselines for a handler.
        /// </summary>
        Dictionary<string, string> mReaderInstanceToHandler = new Dictionary<string, string>();

        /// <summary>
        /// Virtual Readerlist of all connections
        /// </summary>
        Dictionary<string, Dictionary<string, ExtReaderList>> mIAvReaders = new Dictionary<string, Dictionary<string, ExtReaderList>>();

        internal event OnAddOrRemoveReaderDelegate OnAddReader;
        internal event OnAddOrRemoveReaderDelegate OnRemoveReader;
        internal event OnFinderCompletedDelegate OnFinderCompleted;

        internal event OnReaderStatusChangeEventDelegate OnReaderStatusChangeEvent;

        /// <summary>
        /// Copies the values into a new list, so callers can iterate it while the finder changes.
        /// AvReaders returns the live dictionary instead.
        /// </summary>
        internal List<ExtReaderList> AvReaderList {
            get {
                return mAvReaders.Values.ToList();
            }
        }

        /// <summary>
        /// Returns null for an unknown reader key instead of throwing.
        /// </summary>
        public mivevio.reader.api.Model.ReaderState GetCurrentReaderState(string vIndex) {
            if (!mReaderStates.ContainsKey(vIndex))
                return null;
            return mReaderStates[vIndex];
        }

        /// <summary>
        /// Replaces an instance's whole reader set. For example, if the instance had readers A and
        /// B and now reports B and C, then A is removed, C is added and B is replaced. The events
        /// then run in this order: OnRemoveReader(A), OnFinderCompleted(1, 1, total),
        /// OnAddReader(C).
        /// </summary>
        internal void PerformReaders(string handler, string instance_index, mivevio.reader.api.Model.InstanceState state) {
            Dictionary<string, ExtReaderList> mNReaderList = new Dictionary<string, ExtReaderList>();
            // A null reader map counts as an empty set, so an instance that is already known loses
            // all of its readers.
            if (state.readers != null)
                foreach (var dr in state.readers) {
                    mNReaderList[dr.Key] = new ExtReaderList(dr.Value);
                    mNReaderList[dr.Key].connection_handler = handler;
                }
            // Records the owning handler on every call, so a later RemReaders for that handler
            // also drops this instance's baseline.
            mReaderInstanceToHandler[instance_index] = handler;

            List<string> mAddList = new List<string>();
            List<string> mRemList = new List<string>();
            List<string> foundList = new List<string>();
            // On an instance's first report every reader counts as added, and no remove events
            // fire.
            if (!mRRIReaders.ContainsKey(instance_index)) {
                mRRIReaders[instance_index] = mNReaderList;
                foreach (var mrnat in mNReaderList) {
                    mAvReaders[mrnat.Key] = mrnat.Value;
                }
                mAddList = mNReaderList.Keys.ToList();
            } else {
                var current = mRRIReaders[instance_index];
                List<ExtReaderList> removed = new List<ExtReaderList>();
                List<string> comp = new List<string>();
                foreach (var opr in current) {
                    if (!mNReaderList.ContainsKey(opr.Key)) {
                        removed.Add(opr.Value);
                        mRemList.Add(opr.Key);
                    } else {
                        comp.Add(opr.Key);
                    }
                }
                foreach (var opr in mNReaderList) {
                    if (!current.ContainsKey(opr.Key)) {
                        mAddList.Add(opr.Key);
                    }
                }

                foreach (string l in comp) {
                    // Compares the stored entry's handler with the new one. A reader that moved to
                    // another handler counts as a change for completion but gets no add or remove
                    // event.
                    if (mRRIReaders[instance_index][l].connection_handler != handler)
                        foundList.Add(l);
                    // Kept readers are replaced by new objects, so references handed out by
                    // earlier events are not updated.
                    mRRIReaders[instance_index][l] = mNReaderList[l];
                    mAvReaders[l] = mNReaderList[l];
                }

                foreach (string mAr in mRemList) {
                    mRRIReaders[instance_index].Remove(mAr);
                    if (mAvReaders.ContainsKey(mAr))
                        mAvReaders.Remove(mAr);
                    if (mReaderStates.ContainsKey(mAr))
                        mReaderStates.Remove(mAr);
                }
                foreach (string mAr in mAddList) {
                    mRRIReaders[instance_index][mAr] = mNReaderList[mAr];
                    mAvReaders[mAr] = mNReaderList[mAr];
                }
                // Remove events use the entries collected before the maps changed, and they fire
                // before completion and add events.
                if (OnRemoveReader != null) {
                    foreach (var rl in removed) {
                        OnRemoveReader(rl, "LOCAL");
                    }
                }
            }
            // States are stored before the events are raised, so handlers that call
            // GetCurrentReaderState see the reported values.
            if (state.readers != null)
                foreach (var dr in state.readers) {
                    mReaderStates[dr.Key] = dr.Value;
                }
            if (mAddList.Count > 0 || mRemList.Count > 0 || foundList.Count > 0 || _PCSCFirst) {
                _PCSCFirst = false;
                if (OnFinderCompleted != null)
                    OnFinderCompleted(mAddList.Count, mRemList.Count, mAvReaders.Count, "LOCAL");
            }
            if (mAddList.Count > 0 && OnAddReader != null) {
                foreach (string mAr in mAddList) {
                    OnAddReader(mNReaderList[mAr], "LOCAL");
                }
            }
            if (state.readers != null)
                foreach (var dr in state.readers) {
                    mReaderStates[dr.Key] = dr.Value;
                }
        }

        /// <summary>
        /// Handles a status update for one reader and registers the reader if the instance has not
        /// reported it before.
        /// </summary>
        internal void PerformReaders(string handler, string instance_index, mivevio.reader.api.Model.ReaderState state) {
            ExtReaderList nreader = null;
            // A new ExtReaderList is built only for a reader that is new to the instance. For a
            // known reader the existing entry stays and only mReaderStates is updated.
            if (!(mRRIReaders.ContainsKey(instance_index) && mRRIReaders[instance_index].ContainsKey(state.index))) {
                nreader = new ExtReaderList(state);
                nreader.connection_handler = handler;
            }
            if (!mRRIReaders.ContainsKey(instance_index)) {
                Dictionary<string, ExtReaderList> mRRIReadersN = new Dictionary<string, ExtReaderList>();
                mRRIReadersN[state.index] = nreader;
                mRRIReaders[instance_index] = mRRIReadersN;

                foreach (var mrnat in mRRIReadersN) {
                    mAvReaders[mrnat.Key] = mrnat.Value;
                }
                // The handler is recorded only when the instance is first seen through this
                // overload.
                mReaderInstanceToHandler[instance_index] = handler;
            } else {
                if (!mRRIReaders[instance_index].ContainsKey(state.index)) {
                    mRRIReaders[instance_index][state.index] = nreader;
                    mAvReaders[state.index] = nreader;
                }
            }
            mReaderStates[state.index] = state;
            // For a new reader the add event fires before completion, which reports one added
            // reader. This order is the reverse of the InstanceState overload.
            if (nreader != null) {
                _PCSCFirst = false;
                if (OnAddReader != null) {
                    OnAddReader(nreader, "LOCAL");
                }
                if (OnFinderCompleted != null) {
                    OnFinderCompleted(1, 0, mAvReaders.Count, "LOCAL");
                }
            }
            // Raised on every call, for new and known readers alike.
            if (OnReaderStatusChangeEvent != null) {
                OnReaderStatusChangeEvent(handler, instance_index, state);
            }
        }

        /// <summary>
        /// Drops every reader in the global map whose connection_handler matches. A null or
        /// whitespace handler does nothing.
        /// </summary>
        internal void RemReaders(string handler) {
            if (!string.IsNullOrWhiteSpace(handler)) {
                List<string> del_instances = new List<string>();
                List<string> del_readers = new List<string>();
                List<ExtReaderList> removed = new List<ExtReaderList>();
                foreach (KeyValuePair<string, ExtReaderList> er in mAvReaders) {
                    if (er.Value.connection_handler == handler) {
                        removed.Add(er.Value);
                        del_readers.Add(er.Key);
                        if (!string.IsNullOrWhiteSpace(er.Value.instance_handler))
                            if (!del_instances.Contains(er.Value.instance_handler)) {
                                del_instances.Add(er.Value.instance_handler);
                            }
                    }
                }
                // Events are raised after the maps are updated, so the count passed to completion
                // already excludes the removed readers.
                if (del_readers.Count > 0) {
                    Internal.LogDebugMessage("call remove_readers handler[" + handler + "] del_readers[" + del_readers.Count + "]", true);
                    foreach (string del_reader in del_readers) {
                        if (mAvReaders.ContainsKey(del_reader)) {
                            mAvReaders.Remove(del_reader);
                        }
                        if (mReaderStates.ContainsKey(del_reader))
                            mReaderStates.Remove(del_reader);
                    }
                    if (OnRemoveReader != null) {
                        foreach (ExtReaderList rl in removed) {
                            OnRemoveReader(rl, "LOCAL");
                        }
                    }
                    if (del_readers.Count > 0 || _PCSCFirst) {
                        _PCSCFirst = false;
                        if (OnFinderCompleted != null)
                            OnFinderCompleted(0, del_readers.Count, mAvReaders.Count, "LOCAL");
                    }
                }
                List<string> del_keys = new List<string>();
                // Also drops the baselines of instances owned by this handler, so that instance's
                // next InstanceState report counts every reader as added.
                if (mReaderInstanceToHandler.ContainsValue(handler)) {
                    foreach (KeyValuePair<string, string> kvp in mReaderInstanceToHandler) {
                        if (kvp.Value == handler) {
                            del_keys.Add(kvp.Key);
                        }
                    }
                    foreach (string delkey in del_keys) {
                        mReaderInstanceToHandler.Remove(delkey);
                    }
                }
                foreach (string delkey in del_keys) {
                    if (mRRIReaders.ContainsKey(delkey)) {
                        mRRIReaders.Remove(delkey);
                    }
                }
            }
        }

        internal Dictionary<string, ExtReaderList> AvReaders {
            get { return mAvReaders; }
        }

        /// <summary>
        /// For a known connection this returns a copy of its virtual list. For an unknown
        /// connection it returns a new empty list.
        /// </summary>
        internal List<ExtReaderList> GetConReaders(string ConnectionIndex) {
            if (mIAvReaders.ContainsKey(ConnectionIndex))
                return mIAvReaders[ConnectionIndex].Values.ToList();
            else
                return new List<ExtReaderList>();
        }

        /// <summary>
        /// These counters are shared by all connections. They add up FireElement adds and removes
        /// from every connection until the next FireList "list" reports and resets them.
        /// </summary>
        int clclountremove = 0;
        int clclountadd = 0;

        internal void FireElement(string code, ExtReaderList extReaderList, string ConnectionIndex) {
            // The connection's list is created even when the element is null or the code is
            // neither "add" nor "remove".
            if (!mIAvReaders.ContainsKey(ConnectionIndex)) {
                mIAvReaders[ConnectionIndex] = new Dictionary<string, ExtReaderList>();
            }

            if (extReaderList != null) {
                // "add" overwrites any entry with the same virtual_index but still counts it and
                // still raises the add event.
                if (code == "add") {
                    clclountadd++;
                    mIAvReaders[ConnectionIndex][extReaderList.virtual_index] = extReaderList;
                    if (OnAddReader != null) {
                        OnAddReader(extReaderList, ConnectionIndex);
                    }
                }
                // Removing an unknown virtual_index does nothing. For a known one, the event
                // receives the stored entry, which is then deleted.
                if (code == "remove" && mIAvReaders[ConnectionIndex].ContainsKey(extReaderList.virtual_index)) {
                    clclountremove++;
                    if (OnRemoveReader != null) {
                        OnRemoveReader(mIAvReaders[ConnectionIndex][extReaderList.virtual_index], ConnectionIndex);
                    }
                    mIAvReaders[ConnectionIndex].Remove(extReaderList.virtual_index);
                }
            }
        }

        internal void FireList(string code, List<ExtReaderList> readers, string ConnectionIndex) {
            // Only the code "list" acts. It replaces the connection's virtual list with the given
            // readers, and a null list leaves it empty.
            if (code == "list") {
                if (mIAvReaders.ContainsKey(ConnectionIndex)) {
                    mIAvReaders[ConnectionIndex].Clear();
                } else {
                    mIAvReaders[ConnectionIndex] = new Dictionary<string, ExtReaderList>();
                }

                if (readers != null)
                    foreach (ExtReaderList extReaderList in readers) {
                        mIAvReaders[ConnectionIndex][extReaderList.virtual_index] = extReaderList;
                    }
                if (OnFinderCompleted != null) {
                    OnFinderCompleted(clclountadd, clclountremove, mIAvReaders[ConnectionIndex].Count, ConnectionIndex);
                }
                clclountadd = 0;
                clclountremove = 0;
            }
        }

        internal void ShutdownReaderFinder() { }
    }
}
