/*
 * Tracks the card state of one PC/SC reader and runs smart card commands against it for the rest
 * of the program. The constructor fills a ReaderState that is pushed to an IHandler. UpdateState
 * turns monitor events into the card states "cardidle", "cardinitfailed" and "nocard"; each real
 * state change clears per-card data when the card is gone, notifies the handler and drops the
 * connection. PerformCardCommand chooses its work from the upper-cased command type: ATR lookup,
 * APDU relay, RFID identifier read, connect, disconnect, select-and-update, select-and-read
 * (optionally signed) and reset. The PC/SC context and card connection are opened lazily on first
 * need. Relayed APDUs for "CompanyCardReader" with a vehicle id keep state across calls in
 * lastvehid, lastDtcoProtocol and T0T1Buffer, so a T=0 and a T=1 party can be bridged.
 */
using syrotor.smartcard.api.Smartcard;
using syrotor.smartcard.api.Smartcard.Iso7816;
using syrotor.smartcard.api.Smartcard.Monitoring;
using mivevio.reader.api;
using mivevio.reader.api.App;
using mivevio.reader.api.App.Helpers;
using mivevio.reader.api.Apdu;
using mivevio.reader.api.Apdu.Commands;
using mivevio.reader.api.Extensions;
using mivevio.reader.api.Model;
using PelnoNex.Service.InterCom;
using System;
using System.Linq;
using CommandApdu = mivevio.reader.api.Apdu.CommandApdu;
using ResponseApdu = mivevio.reader.api.Apdu.ResponseApdu;

namespace mivevio.reader.pcsc
{
    public class ScReaderInfo
    {
        /// <summary>
        /// Assigned only in Init, together with sCardContext.
        /// </summary>
        private IContextFactory contextFactory;
        /// <summary>
        /// Null until Init runs; both connect methods call Init on first use, so no context exists
        /// before the first connection attempt.
        /// </summary>
        private ISCardContext sCardContext;
        /// <summary>
        /// Current card connection, or null when not connected. Command branches connect lazily
        /// when it is null, and Disconnect and Connect_ISCard unpower the card and set it back to
        /// null.
        /// </summary>
        private ICardReader sCardReader;
        /// <summary>
        /// Set only by Connect_Iso7816; Disconnect unpowers, disposes and clears it.
        /// </summary>
        private IsoReader isoReader;
        /// <summary>
        /// Receives readerState each time the ATR or the card state actually changes.
        /// </summary>
        private IHandler _handler;
        /// <summary>
        /// Set to true only when the reported state has both the Present and InUse flags and no
        /// earlier branch of UpdateState matched; every other handled state sets it to false.
        /// </summary>
        private bool inUseStateWarn;
        /// <summary>
        /// Vehicle id of the last relayed "CompanyCardReader" command. A different id clears
        /// T0T1Buffer and the protocol guess; 0 means no vehicle, and it is set back to 0 on card
        /// removal and on reset or auth commands.
        /// </summary>
        private uint lastvehid;
        /// <summary>
        /// Request held back while the other side talks T=0 and the card connection runs T=1,
        /// stored with one extra trailing byte. It is sent in place of the next GetResponse (0xC0)
        /// and cleared together with lastvehid.
        /// </summary>
        private byte[] T0T1Buffer;

        /// <summary>
        /// Set once from the constructor's index argument.
        /// </summary>
        public string ReaderIndex { get; private set; }
        /// <summary>
        /// Last known ATR; set to null when the state changes to "nocard".
        /// </summary>
        public byte[] Atr { get; private set; }

        /// <summary>
        /// Time of the last OnCardRemoved call. OnCardInserted ignores insertions less than one
        /// second after it; MinValue lets the first insertion through.
        /// </summary>
        private DateTime LastRemoveCard = DateTime.MinValue;
        /// <summary>
        /// Protocol guessed for the other side of the relay: -1 unknown, 0 for T=0, 1 for T=1. It
        /// is derived from request lengths in PerformCardCommand and reset to -1 with the buffer.
        /// </summary>
        private int lastDtcoProtocol = -1; 

        /// <summary>
        /// Copies the external reader's metadata into a new ReaderState without opening any
        /// connection; cardstate stays unset until the first status event.
        /// </summary>
        public ScReaderInfo(string index, string instance, ExtReaderList extReader, IHandler handler)
        {
            ReaderIndex = index;
            _handler = handler;
            readerState = new ReaderState()
            {
                instance = instance,
                index = index,
                name = extReader.name,
                serial = extReader.serial,
                version = extReader.ver,
                type = extReader.type,
                vendor = extReader.vendor,
            };
            // Contactless readers are marked by a feature entry named "contactless" in the
            // reported state.
            if (extReader.contactless)
                readerState.AddFeature("contactless");
        }

        #region Smartcard

        /// <summary>
        /// Opens an IsoReader on the reader name in shared mode with any protocol. Any exception,
        /// including one from Init, is swallowed and turned into false, and isoReader then keeps
        /// its previous value.
        /// </summary>
        private bool Connect_Iso7816()
        {
            try
            {
                if (sCardContext == null)
                    Init();
                isoReader = new IsoReader(sCardContext, readerState.name, SCardShareMode.Shared, SCardProtocol.Any, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Drops any existing connection and opens a new shared one; ForSmartCard forces T=1,
        /// otherwise the driver may pick any protocol. Any exception yields false and can leave
        /// sCardReader null.
        /// </summary>
        private bool Connect_ISCard(bool resetcard = false, bool ForSmartCard = false)
        {
            try
            {
                if (sCardContext == null)
                    Init();
                // The old connection is always closed with Unpower before reconnecting, so calling
                // this on a live connection power-cycles the card; the Connect and reset command
                // paths depend on that.
                if (sCardReader != null)
                {
                    if (resetcard)
                    {
                        sCardReader.Disconnect(SCardReaderDisposition.Unpower);
                    }
                    else
                    {
                        sCardReader.Disconnect(SCardReaderDisposition.Unpower);
                    }
                    sCardReader = null;
                }
                // The RFID path passes false so a contactless reader can negotiate freely; every
                // other caller asks for T=1.
                if (ForSmartCard)
                    sCardReader = sCardContext.ConnectReader(readerState.name, SCardShareMode.Shared, SCardProtocol.T1);
                else sCardReader = sCardContext.ConnectReader(readerState.name, SCardShareMode.Shared, SCardProtocol.Any);
                return true;
            }
            catch (Exception)
            {
                // On failure sCardReader may be null; in the command branches the next use of it
                // then throws, and the exception message ends up in command.error.
                return false;
            }
        }

        /// <summary>
        /// Releases the raw connection first, then the IsoReader, unpowering the card each time.
        /// The PC/SC context is kept for later reconnects. The first exception stops the sequence
        /// and returns false, so an IsoReader may remain if the raw disconnect throws.
        /// </summary>
        private bool Disconnect()
        {
            try
            {
                if (sCardReader != null)
                {
                    sCardReader.Disconnect(SCardReaderDisposition.Unpower);
                    sCardReader = null;
                }
                if (isoReader != null)
                {
                    isoReader.Disconnect(SCardReaderDisposition.Unpower);
                    isoReader.Dispose();
                    isoReader = null;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion Smartcard

        /// <summary>
        /// Set only through SetThreadHandler.
        /// </summary>
        internal int ThreadHandler { get; private set; }

        internal void SetThreadHandler(int c_threadhandler)
        {
            ThreadHandler = c_threadhandler;
        }

        internal void SetWatchingState(bool dowatch)
        {
        }

        /// <summary>
        /// State object shared with the handler. cardstate takes "nocard", "cardidle" or
        /// "cardinitfailed" here, and the card-command branches refuse to run when it is empty or
        /// one of the two failure values.
        /// </summary>
        public ReaderState readerState { get; private set; }

        /// <summary>
        /// Gets the shared factory and establishes a system-scope context; called lazily by both
        /// connect methods when sCardContext is null.
        /// </summary>
        private void Init()
        {
            contextFactory = ContextFactory.Instance;
            sCardContext = contextFactory.Establish(SCardScope.System);
        }

        #region Data extensions
        /// <summary>
        /// Treats null like an empty array, so null and an empty array compare equal. Otherwise the
        /// arrays must have the same length and equal bytes at each index; for example {1,2}
        /// against {1,3} gives false at index 1.
        /// </summary>
        public bool CompareTwoArrays(byte[] array1, byte[] array2)
        {
            if (array1 == null)
                array1 = new byte[0];
            if (array2 == null)
                array2 = new byte[0];

            if (array1.Length != array2.Length) return false;
            // Where with an index finds mismatching positions and Any stops at the first one.
            return !array1.Where((t, i) => t != array2[i]).Any();
        }
        #endregion

        /// <summary>
        /// The handler is only notified when the ATR content really differs, so repeated reports of
        /// the same ATR cause no update.
        /// </summary>
        public void UpdateAtr(byte[] value)
        {
            if (!CompareTwoArrays(Atr, value))
            {
                Atr = value;
                readerState.atr = value;
                _handler.UpdateReaderState(readerState);
            }
        }

        /// <summary>
        /// Records the removal time for the one-second guard in OnCardInserted, then moves to
        /// "nocard"; the atr and state arguments are not used.
        /// </summary>
        internal void OnCardRemoved(byte[] atr, SCRState state)
        {
            LastRemoveCard = DateTime.Now;
            SetStateIfNotTheSameAndFire("nocard");
        }

        /// <summary>
        /// set new state
        /// </summary>
        /// <param name="new_state"></param>
        /// <returns>true, if set</returns>
        private bool SetStateIfNotTheSame(string new_state)
        {
            // Plain string comparison; this method only changes the field, and the caller decides
            // whether to notify.
            if (readerState.cardstate != new_state)
            {
                readerState.cardstate = new_state;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing and returns false when the state is unchanged. On a real change it clears
        /// per-card data for "nocard", notifies the handler and then disconnects, so every change,
        /// including one to "cardidle", forces the next command to reconnect.
        /// </summary>
        private bool SetStateIfNotTheSameAndFire(string new_state)
        {
            if (SetStateIfNotTheSame(new_state))
            {
                if (new_state == "nocard")
                {
                    // Clearing the ATR and the relay state here means a newly inserted card starts
                    // with unknown protocol and an empty buffer.
                    Atr = null;
                    readerState.atr = null;
                    lastvehid = 0;
                    // dtczusatz
                    T0T1Buffer = null;
                    lastDtcoProtocol = -1; // keine Ahnung welches Protokoll zur Gegenstelle verwendet wird
                }
                // The handler is told first; the result of Disconnect is ignored.
                _handler.UpdateReaderState(readerState);
                Disconnect();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A Mute flag means the card did not answer the reset and becomes "cardinitfailed".
        /// Otherwise the insertion is taken only if at least one second has passed since the last
        /// removal and the card is not already idle.
        /// </summary>
        internal void OnCardInserted(byte[] atr, SCRState state)
        {
            if (state.HasFlag(SCRState.Mute))
            {
                SetStateIfNotTheSameAndFire("cardinitfailed");
            }
            else
            {
                TimeSpan ts = DateTime.Now.Subtract(LastRemoveCard);
                // Example: removal at 10:00:00.0 and an insert event at 10:00:00.4 give
                // TotalSeconds 0.4, so the event is dropped and the state stays as it was until a
                // later event. The "cardidle" check keeps an idle card's stored ATR from being
                // overwritten.
                if (ts.TotalSeconds >= 1 && (readerState.cardstate != "cardidle"))
                {
                    Atr = atr;
                    readerState.atr = atr;
                    SetStateIfNotTheSameAndFire("cardidle");
                }
            }
        }

        /// <summary>
        /// Branch order matters. The first and third tests compare the whole state value exactly,
        /// while the second and fourth test flags, so Present together with Mute is caught before
        /// Present together with InUse. Any other combination leaves the card state and
        /// inUseStateWarn unchanged.
        /// </summary>
        internal void UpdateState(StatusChangeEventArgs statusChangeEventArgs)
        {
            if (statusChangeEventArgs.NewState == SCRState.Present ||
               statusChangeEventArgs.NewState == SCRState.AtrMatch)
            {
                inUseStateWarn = false;
                OnCardInserted(statusChangeEventArgs.Atr, statusChangeEventArgs.NewState);
            }
            else if (statusChangeEventArgs.NewState.HasFlag(SCRState.Present) &&
                     statusChangeEventArgs.NewState.HasFlag(SCRState.Mute))
            {
                inUseStateWarn = false;
                OnCardInserted(statusChangeEventArgs.Atr, statusChangeEventArgs.NewState);
            }
            else if (statusChangeEventArgs.NewState == SCRState.Empty)
            {
                inUseStateWarn = false;
                SetStateIfNotTheSameAndFire("nocard");
            }
            else if (statusChangeEventArgs.NewState.HasFlag(SCRState.Present) &&
                     statusChangeEventArgs.NewState.HasFlag(SCRState.InUse))
            {
                // InUse means the card is already held through another PC/SC connection; the
                // insertion is still processed and the condition is recorded in inUseStateWarn.
                inUseStateWarn = true;
                OnCardInserted(statusChangeEventArgs.Atr, statusChangeEventArgs.NewState);
            }
        }

        /// <summary>
        /// Returns a new array holding a followed by b; neither argument may be null.
        /// </summary>
        private byte[] AppendArrays(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }

        /// <summary>
        /// Works on the given command and returns the same instance with response, status bytes,
        /// readerlog or error filled in. Errors inside the guarded branches go into command.error
        /// instead of being thrown. A type that matches no known constant returns the command
        /// unchanged. A non-empty ov_requestdata replaces the request for the APDU type.
        /// </summary>
        internal SmartCardCommand PerformCardCommand(SmartCardCommand command, byte[] ov_requestdata = null)
        {
            if (!string.IsNullOrWhiteSpace(command.type))
            {
                string test = command.type.ToUpper();
                if (test == ComparableSmartCardCommandTypes.GetATR)
                {
                    command.response = Atr;
                }
                else if (test == ComparableSmartCardCommandTypes.APDU)
                {
                    // APDU exchange needs a card state other than empty, "cardinitfailed" or
                    // "nocard"; otherwise the command returns with error "nocard".
                    if (!string.IsNullOrWhiteSpace(readerState.cardstate) &&
                        readerState.cardstate != "cardinitfailed" &&
                        readerState.cardstate != "nocard")
                    {
                        try
                        {
                            // Connects lazily with T=1. The protocol it gets decides both the APDU
                            // encoding below and the relay's view of its own side.
                            if (sCardReader == null)
                                Connect_ISCard(ForSmartCard: true, resetcard: false);

                            byte[] requestapdu = null;
                            // Override data wins only when it has at least one byte; an empty
                            // array falls back to the command's own request.
                            if (ov_requestdata != null && ov_requestdata.Length != 0)
                            {
                                requestapdu = ov_requestdata;
                            }
                            else
                            {
                                requestapdu = command.request;
                                // A structured Apdu is encoded for T=0 or T=1 depending on the
                                // protocol of the live connection.
                                if (command.UseApdu)
                                    requestapdu = command.Apdu.ToCommandApdu(sCardReader.Protocol == SCardProtocol.T0).BinaryCommand;
                            }
                            bool sendok = true;
                            // The protocol bridging applies only to "CompanyCardReader" requests
                            // that carry a non-zero vehicle id.
                            bool do_dtcozusatz = (!string.IsNullOrWhiteSpace(command.reader) && command.reader == "CompanyCardReader" && command.vehicleid != 0);
                            if (do_dtcozusatz)
                            {
                                command.readerlog = "";
                                // wenn die letzte FzgId nicht dieselbe ist, setze ich den Puffer zurück
                                if (lastvehid != command.vehicleid)
                                {
                                    // A new vehicle id means a new session, so the held request
                                    // and the protocol guess from the previous vehicle are
                                    // discarded.
                                    lastvehid = command.vehicleid;
                                    T0T1Buffer = null;
                                    lastDtcoProtocol = -1; // keine Ahnung welches Protokoll zur Gegenstelle verwendet wird
                                }
                                // Bridging stays on only for the listed instructions or any
                                // request with class byte 0x0C; all others are sent unchanged. A
                                // request shorter than two bytes throws here and is reported in
                                // command.error.
                                if (requestapdu[1] != 0x88 && // InternalAuthenticate
                                    requestapdu[1] != 0x86 && // GeneralAuthenticate
                                    requestapdu[1] != 0xC0 && // GetResponse
                                    requestapdu[1] != 0xD6 && // Update binary
                                    requestapdu[0] != 0x0c) // secure messaging
                                    do_dtcozusatz = false;
                            }

                            // Room for 256 data bytes plus the two status bytes.
                            byte[] responseapdu = new byte[256 + 2];
                            int responseapdulen = 0;
                            if (do_dtcozusatz)
                            {
                                // Protokoll des Dtco an der Länge der Anfrage erkennen
                                if (requestapdu[0] == 0x00 && requestapdu[1] == 0x88)
                                {
                                    // For 00 88 the longer 22-byte form is counted as T=1 and the
                                    // 21-byte form as T=0; any other length leaves the previous
                                    // guess.
                                    if (requestapdu.Length == 22)
                                        lastDtcoProtocol = 1;
                                    if (requestapdu.Length == 21)
                                        lastDtcoProtocol = 0;
                                }

                                // 0C B0
                                if (requestapdu[0] == 0x0c && requestapdu[1] == 0xB0)
                                {
                                    // Same idea for 0C B0: 15 bytes count as T=1, 14 bytes as T=0.
                                    if (requestapdu.Length == 15)
                                        lastDtcoProtocol = 1;
                                    if (requestapdu.Length == 14)
                                        lastDtcoProtocol = 0;
                                }
                                if (requestapdu[0] == 0x0c && requestapdu[1] == 0xD6  && requestapdu.Length>6)
                                {
                                    // Example: byte 6 = 0x10, byte 9 = 0x08 and length 33 give
                                    // 16+8+9 = 33, so T=0; the same bytes with length 34 mean a
                                    // trailing byte is present, so T=1.
                                    if (requestapdu[6] + requestapdu[9] + 9 == requestapdu.Length)
                                        lastDtcoProtocol = 0;
                                    else lastDtcoProtocol = 1;
                                }
                                if (requestapdu[0] == 0x00 && requestapdu[1] == 0x86 && requestapdu.Length > 6)
                                {
                                    // Byte 4 is read as the data length: five header bytes plus
                                    // the data and nothing more means T=0. Example: 0x10 with
                                    // length 21 gives T=0, length 22 gives T=1.
                                    if (requestapdu[4] + 5 == requestapdu.Length)
                                        lastDtcoProtocol = 0;
                                    else lastDtcoProtocol = 1;
                                }
                                // manchmal ein SELECT FILE secure messaging
                                if (requestapdu[0] == 0x0c && requestapdu[1] == 0xA4 && requestapdu.Length > 6)
                                {
                                    if (requestapdu[4] + 5 == requestapdu.Length)
                                        lastDtcoProtocol = 0;
                                    else lastDtcoProtocol = 1;
                                }


                                // Any protocol other than T=1 counts as 0 here.
                                int lastConnectProtocol = sCardReader.Protocol == SCardProtocol.T1 ? 1 : 0;
                                // Die letzte Kommunikation des Dtco fand mit Protokoll lastDtcoProtocol statt,
                                // die letzte Kommunikation der Patrone mit lastConnectProtokoll
                                if (sendok && lastConnectProtocol != lastDtcoProtocol)
                                {
                                    if (lastDtcoProtocol == 0 && lastConnectProtocol == 1)
                                    {
                                        // The T=0 side expects every command to be answered first
                                        // with 61 xx and then fetched with GetResponse, while the
                                        // T=1 card answers in one step. The request is therefore
                                        // held back, a 61 xx answer is made up locally, and the
                                        // real exchange happens on the GetResponse.
                                        command.readerlog = "Dtco=T0,Cardreader=T1";
                                        // On GetResponse the held request is sent in its place;
                                        // without one, the GetResponse itself goes to the card.
                                        // The buffer is not cleared after use.
                                        if (requestapdu[1] == 0xC0)
                                        {
                                            // GetResponse: die gepufferte Anfrage wird jetzt gesendet
                                            if (T0T1Buffer != null)
                                            {
                                                requestapdu = T0T1Buffer;
                                                command.readerlog += " [T0T1Buffer=" + requestapdu.ToHexString() + "]";
                                            }
                                            else command.readerlog += " [no T0T1Buffer]";
                                        }
                                        else
                                        {
                                            // Anfrage puffern und mit 61 xx antworten
                                            T0T1Buffer = AppendArrays(requestapdu, new byte[1]);
                                            command.SW1 = 0x61;
                                            // For any instruction not matched below, the buffer is
                                            // still replaced and SW1 set, but sendok stays true
                                            // and the request goes to the card unchanged.
                                            if (requestapdu[1] == 0x88)
                                            {
                                                // For 0x88 the trailing byte and the announced
                                                // length are both 0x80.
                                                T0T1Buffer[T0T1Buffer.Length - 1] = 0x80;
                                                command.SW2 = 0x80;
                                                command.fullapduresponse = new byte[2] { command.SW1, command.SW2 };
                                                sendok = false; // wir haben hier eine Antwort ohne etwas rauszuschicken
                                            }
                                            else if (requestapdu[1] == 0x86)
                                            {
                                                T0T1Buffer[T0T1Buffer.Length - 1] = 0x00;
                                                command.SW2 = 0x16;
                                                command.fullapduresponse = new byte[2] { command.SW1, command.SW2 };
                                                sendok = false; // wir haben hier eine Antwort ohne etwas rauszuschicken
                                            }
                                            else if (requestapdu[0] == 0x0c && requestapdu[1] == 0xA4)
                                            {
                                                T0T1Buffer[T0T1Buffer.Length - 1] = 0x00;
                                                command.SW2 = 0x0E;
                                                command.fullapduresponse = new byte[2] { command.SW1, command.SW2 };
                                                sendok = false; // wir haben hier eine Antwort ohne etwas rauszuschicken
                                            }
                                            else if (requestapdu[1] == 0xB0)
                                            {
                                                T0T1Buffer[T0T1Buffer.Length - 1] = 0x00;
                                                // For a read, SW2 is copied from byte 7 of the
                                                // request itself.
                                                command.SW2 = requestapdu[7];
                                                command.fullapduresponse = new byte[2] { command.SW1, command.SW2 };
                                                sendok = false; // wir haben hier eine Antwort ohne etwas rauszuschicken
                                            }
                                            else if (requestapdu[1] == 0xD6)
                                            {
                                                T0T1Buffer[T0T1Buffer.Length - 1] = 0x00;
                                                command.SW2 = 0x0a;
                                                command.fullapduresponse = new byte[2] { command.SW1, command.SW2 };
                                                sendok = false; // wir haben hier eine Antwort ohne etwas rauszuschicken
                                            }
                                        }
                                    }

                                    if (lastDtcoProtocol == 1 && lastConnectProtocol == 0)
                                    {
                                        // The T=1 side sends a trailing length byte that a T=0
                                        // card does not accept. The request is shortened and sent,
                                        // the card's two-byte 61 xx reply is kept, and its second
                                        // byte becomes the length of a GetResponse built below and
                                        // sent by the final transmit.
                                        command.readerlog = "Dtco=T1,Cardreader=T0";
                                        // Stays 0 when no branch below sends anything, so the
                                        // GetResponse then asks for length 0.
                                        byte D6length = 0;

                                        if (requestapdu[1] == 0x88)
                                        {
                                            // wir müssen die letzten Bytes abschneiden
                                            int newlen = 21;
                                            // The 0x88 request is cut to the fixed 21 bytes that
                                            // the length check above treats as the T=0 form.
                                            Array.Resize<byte>(ref requestapdu, newlen);
                                            responseapdu = new byte[256 + 2];
                                            responseapdulen = sCardReader.Transmit(requestapdu, responseapdu);
                                            command.readerlog += " [Internal Authentication=" + requestapdu.ToHexString() + "]";
                                            if (responseapdulen > 0)
                                                command.readerlog += " [res=" + responseapdu.ToHexString(responseapdulen) + "]";
                                            else command.readerlog += " [no_res]";
                                            // A reply that is not exactly two bytes cancels the
                                            // final send, and the command then carries no status
                                            // words from this exchange.
                                            if (responseapdulen != 2)
                                                sendok = false;
                                            else D6length = responseapdu[1]; // length der Antwort (00 C0 00 00 datenlänge)
                                        }

                                        if (requestapdu[1] == 0x86)
                                        {
                                            // wir müssen die letzten Bytes abschneiden
                                            int newlen = requestapdu.Length - 1;
                                            Array.Resize<byte>(ref requestapdu, newlen);
                                            responseapdu = new byte[256 + 2];
                                            responseapdulen = sCardReader.Transmit(requestapdu, responseapdu);
                                            command.readerlog += " [General Authentication=" + requestapdu.ToHexString() + "]";
                                            if (responseapdulen > 0)
                                                command.readerlog += " [res=" + responseapdu.ToHexString(responseapdulen) + "]";
                                            else command.readerlog += " [no_res]";
                                            if (responseapdulen != 2)
                                                sendok = false;
                                            else D6length = responseapdu[1]; // length der Antwort (00 C0 00 00 datenlänge)
                                        }

                                        if (requestapdu[0] == 0x0c && requestapdu[1] == 0xA4)
                                        {
                                            // wir müssen die letzten Bytes abschneiden
                                            int newlen = requestapdu.Length - 1;
                                            Array.Resize<byte>(ref requestapdu, newlen);
                                            responseapdu = new byte[256 + 2];
                                            responseapdulen = sCardReader.Transmit(requestapdu, responseapdu);
                                            command.readerlog += " [Select file secure messaging=" + requestapdu.ToHexString() + "]";
                                            if (responseapdulen > 0)
                                                command.readerlog += " [res=" + responseapdu.ToHexString(responseapdulen) + "]";
                                            else command.readerlog += " [no_res]";
                                            if (responseapdulen != 2)
                                                sendok = false;
                                            else D6length = responseapdu[1]; // length der Antwort (00 C0 00 00 datenlänge)
                                        }

                                        if (requestapdu[1] == 0xB0)
                                        {
                                            // wir müssen die letzten Bytes abschneiden
                                            int newlen = requestapdu[6] + requestapdu[9] + 9;
                                            Array.Resize<byte>(ref requestapdu, newlen);
                                            responseapdu = new byte[256 + 2];
                                            responseapdulen = sCardReader.Transmit(requestapdu, responseapdu);
                                            command.readerlog += " [Read secure messaging=" + requestapdu.ToHexString() + "]";
                                            if (responseapdulen > 0)
                                                command.readerlog += " [res=" + responseapdu.ToHexString(responseapdulen) + "]";
                                            else command.readerlog += " [no_res]";
                                            if (responseapdulen != 2)
                                                sendok = false;
                                            else D6length = responseapdu[1]; // length der Antwort (00 C0 00 00 datenlänge)
                                        }

                                        if (sendok)
                                        {
                                            responseapdu = new byte[256 + 2];
                                            // Example: the card answered 61 1A, so 00 C0 00 00 1A
                                            // is sent next to fetch the 0x1A prepared bytes.
                                            requestapdu = new byte[] { 0x00, 0xC0, 0x00, 0x00, D6length };
                                        }
                                    }
                                }
                            }

                            if (sendok)
                            {
                                // Single transmit for the unchanged request, the request from the
                                // held buffer or the GetResponse built above. Response fields are
                                // only copied when the answer parses as valid.
                                responseapdu = new byte[256 + 2];
                                int internalrawanswer = sCardReader.Transmit(requestapdu, responseapdu);
                                ResponseApdu response = new ResponseApdu(responseapdu, internalrawanswer);
                                if (response.IsValid)
                                {
                                    if (response.HasData)
                                        command.response = response.GetData();
                                    command.fullapduresponse = response.FullApdu;
                                    command.SW1 = response.SW1;
                                    command.SW2 = response.SW2;
                                }
                            }
                        }
                        catch (Exception exc) 
                        { 
                            // Covers transmit failures, a null connection and requests too short
                            // for the byte checks above; only the message is kept.
                            command.error = exc.Message;
                        }
                    }
                    else command.error = "nocard";
                }
                else if (test == ComparableSmartCardCommandTypes.GetRFID)
                {
                    try
                    {
                        // Connects with any protocol, and unlike the APDU path there is no
                        // card-state check.
                        if (sCardReader == null)
                            Connect_ISCard(ForSmartCard: false, resetcard: false);
                        // If connecting failed, the command returns with no response and no error.
                        if (sCardReader != null)
                        {
                            // Reader-addressed GET DATA with class 0xFF, P1 and P2 zero and Le
                            // zero, built for the protocol of the live connection.
                            syrotor.smartcard.api.Smartcard.Iso7816.CommandApdu commandApdu = new syrotor.smartcard.api.Smartcard.Iso7816.CommandApdu(IsoCase.Case2Short, sCardReader.Protocol)
                            {
                                CLA = 0xFF,
                                Instruction = InstructionCode.GetData,
                                P1 = 0x00,
                                P2 = 0x00,
                                Le = 0x00
                            };
                            // The transaction keeps other PC/SC clients out during the exchange
                            // and leaves the card as it is afterwards.
                            using (sCardReader.Transaction(SCardReaderDisposition.Leave))
                            {
                                IntPtr pioSendPci = SCardPCI.GetPci(sCardReader.Protocol);
                                SCardPCI pioRecvPci = new SCardPCI();
                                byte[] receiveBuffer = new byte[256];

                                byte[] commandBytes = commandApdu.ToArray();

                                // Uses the low-level Transmit with explicit send and receive
                                // protocol control structures instead of the two-argument form
                                // used elsewhere.
                                int bytesReceived = sCardReader.Transmit(
                                    pioSendPci,
                                    commandBytes,
                                    commandBytes.Length,
                                    pioRecvPci,
                                    receiveBuffer,
                                    receiveBuffer.Length);

                                syrotor.smartcard.api.Smartcard.Iso7816.ResponseApdu response = new syrotor.smartcard.api.Smartcard.Iso7816.ResponseApdu(receiveBuffer, bytesReceived, IsoCase.Case2Short, sCardReader.Protocol);
                                if (response.HasData)
                                    command.response = response.GetData();
                                command.fullapduresponse = response.FullApdu;
                                command.SW1 = response.SW1;
                                command.SW2 = response.SW2;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The exception message is dropped here; only "error" is reported.
                        command.error = "error";
                    }
                }
                else if (test == ComparableSmartCardCommandTypes.Connect)
                {
                    // A first connect and a reconnect both use T=1; reconnecting unpowers the card
                    // first.
                    if (sCardReader == null)
                        Connect_ISCard(false, true);
                    else Connect_ISCard(true, true);
                }
                else if (test == ComparableSmartCardCommandTypes.Disconnect)
                    Disconnect();
                else if (test == ComparableSmartCardCommandTypes.UpdateBinary)
                {
                    // Selects a file, then writes into it. Select failure status is copied into
                    // SW1 and SW2, and an unparsable select answer gives "invalid_response".
                    if (!string.IsNullOrWhiteSpace(readerState.cardstate) &&
                    readerState.cardstate != "cardinitfailed" &&
                    readerState.cardstate != "nocard")
                    {
                        try
                        {
                            if (sCardReader == null)
                                Connect_ISCard(false,true);

                            SmartCardApduCommand sc_apdu = new SmartCardApduCommand();
                            // A file name wins over raw request bytes when selecting.
                            if (!string.IsNullOrWhiteSpace(command.request_name))
                                sc_apdu = SmartCardApduBuilder.GetSelectFileCommand(command.request_name);
                            else sc_apdu = SmartCardApduBuilder.GetSelectFileCommand(command.request);

                            byte[] ba_apdu = sc_apdu.ToCommandApdu(sCardReader.Protocol == SCardProtocol.T0).BinaryCommand;
                            byte[] ba_response = new byte[256 + 2];
                            int rawanswer = sCardReader.Transmit(ba_apdu, ba_response);
                            ResponseApdu response = new ResponseApdu(ba_response, rawanswer);

                            if (response.IsValid)
                            {
                                if (response.StatusWord == 0x9000)
                                {
                                    byte number = 0;
                                    byte line = 0;
                                    byte[] data = new byte[0];
                                    // Byte 0 of extra_request_data becomes P1, byte 1 P2, and the
                                    // remaining bytes the data. Example: {0x01, 0x20, 0xAA, 0xBB}
                                    // writes AA BB with P1 0x01 and P2 0x20; with fewer than two
                                    // bytes an empty write at 00 00 is sent.
                                    if (command.ShouldSerializeextra_request_data() && command.extra_request_data.Length > 1)
                                    {
                                        number = command.extra_request_data[0];
                                        line = command.extra_request_data[1];
                                        if (command.extra_request_data.Length > 2)
                                        {
                                            data = new byte[command.extra_request_data.Length - 2];
                                            Array.Copy(command.extra_request_data, 2, data, 0, command.extra_request_data.Length - 2);
                                        }
                                    }
                                    
                                    CommandApdu commandAPDU = new CommandApdu(0x00, 0xd6, number, line, data.Length, data);
                                    ba_apdu = commandAPDU.BinaryCommand;
                                    // The select's response buffer is reused. An invalid write
                                    // answer leaves SW1 and SW2 unset.
                                    rawanswer = sCardReader.Transmit(ba_apdu, ba_response);
                                    response = new ResponseApdu(ba_response, rawanswer);
                                    if (response.IsValid)
                                    {
                                        command.SW1 = response.SW1;
                                        command.SW2 = response.SW2;
                                    }
                                }
                                else
                                {
                                    command.SW1 = response.SW1;
                                    command.SW2 = response.SW2;
                                }
                            }
                            else command.error = "invalid_response";
                        }
                        catch (Exception exc)
                        {
                            command.error = exc.Message;
                        }
                    }
                    else command.error = "nocard";
                }
                else if (test == ComparableSmartCardCommandTypes.GetFile || test == ComparableSmartCardCommandTypes.GetSignedFile)
                {
                    if (!string.IsNullOrWhiteSpace(readerState.cardstate) &&
                        readerState.cardstate != "cardinitfailed" &&
                        readerState.cardstate != "nocard")
                    {
                        // The whole incoming command is logged as JSON before anything is sent.
                        Internal.LogDebugMessage("INC " + 
                            JsonHelper.SerializeObjectAsJsonString(command),true);

                        try
                        {
                            if (sCardReader == null)
                                Connect_ISCard(false,true);

                            // The signed variant adds a step before the read and a signature
                            // request after it.
                            bool use_signature = test == ComparableSmartCardCommandTypes.GetSignedFile;

                            SmartCardApduCommand sc_apdu = new SmartCardApduCommand();
                            if (!string.IsNullOrWhiteSpace(command.request_name))
                                sc_apdu = SmartCardApduBuilder.GetSelectFileCommand(command.request_name);
                            else sc_apdu = SmartCardApduBuilder.GetSelectFileCommand(command.request);

                            byte[] ba_apdu = sc_apdu.ToCommandApdu(sCardReader.Protocol == SCardProtocol.T0).BinaryCommand;
                            byte[] ba_response = new byte[256 + 2];
                            int rawanswer = sCardReader.Transmit(ba_apdu, ba_response);
                            ResponseApdu response = new ResponseApdu(ba_response, rawanswer);

                            if (response.IsValid)
                            {
                                if (response.StatusWord == 0x9000)
                                {
                                    bool goon = true;
                                    if (use_signature)
                                    {
                                        // Only a two-byte status is expected, hence the two-byte
                                        // buffer; any status other than 0x9000 stops the read and
                                        // the signature and is reported in SW1 and SW2.
                                        CommandApdu cmd_apdu_manageSecurityEnv = new CommandApdu(0x80, 0x2A, 0x90, 0x00);
                                        byte[] ba = cmd_apdu_manageSecurityEnv.BinaryCommand;
                                        byte[] ba_response2 = new byte[2];
                                        int rawanswer2 = sCardReader.Transmit(ba, ba_response2);
                                        ResponseApdu response2 = new ResponseApdu(ba_response2, rawanswer2);
                                        if (response2.StatusWord != 0x9000)
                                        {
                                            goon = false;
                                            command.SW1 = response2.SW1;
                                            command.SW2 = response2.SW2;
                                        }
                                    }

                                    if (goon)
                                    {
                                        // The start offset comes from byte 0 of
                                        // extra_request_data, so it can only be 0 to 255.
                                        int offset = 0;
                                        if (command.ShouldSerializeextra_request_data())
                                            offset = command.extra_request_data[0];
                                        
                                        byte[] ba_readbytes = new byte[256 + 2];
                                        ReadBinaryCommand cmd_apdu = new ReadBinaryCommand(offset);
                                        byte[] ba = cmd_apdu.BinaryCommand;
                                        rawanswer = sCardReader.Transmit(ba, ba_readbytes);
                                        response = new ResponseApdu(ba_readbytes, rawanswer);
                                        if (response.IsValid)
                                        {
                                            if (response.StatusWord == 0x9000)
                                            {
                                                // A response filling the full 256 + 2 bytes means
                                                // the file may continue. Reading goes on at the start
                                                // offset plus 256, 512 and so on, until a shorter
                                                // answer or an error status ends it.
                                                if (rawanswer == 256 + 2)
                                                {
                                                    // Example: offset 0 and a first read of 258 bytes
                                                    // give 256 data bytes and a next offset of 256; a
                                                    // second read returning 102 bytes adds 100 more, 356
                                                    // in all, and stops. A failing read ends the loop
                                                    // with the data gathered so far and that read's
                                                    // status.
                                                    int new_offset = offset + 256;
                                                    byte[] receiveddata = response.GetData();
                                                    while (true)
                                                    {
                                                        cmd_apdu.P1P2 = new_offset;
                                                        ba = cmd_apdu.BinaryCommand;
                                                        rawanswer = sCardReader.Transmit(ba, ba_readbytes);
                                                        response = new ResponseApdu(ba_readbytes, rawanswer);
                                                        if (response.IsValid && response.StatusWord == 0x9000)
                                                        {
                                                            if (rawanswer != 256 + 2)
                                                            {
                                                                if (response.HasData)
                                                                    receiveddata = AppendArrays(receiveddata, response.GetData());
                                                                break;
                                                            }
                                                            new_offset += 256;
                                                            if (response.HasData)
                                                                receiveddata = AppendArrays(receiveddata, response.GetData());
                                                        }
                                                        else break;
                                                    }

                                                    command.response = receiveddata;
                                                    command.SW1 = response.SW1;
                                                    command.SW2 = response.SW2;
                                                }
                                                else
                                                {
                                                    // Without data only the raw status bytes are
                                                    // returned in fullapduresponse.
                                                    if (response.HasData)
                                                        command.response = response.GetData();
                                                    else command.fullapduresponse = response.FullApdu;
                                                    command.SW1 = response.SW1;
                                                    command.SW2 = response.SW2;
                                                }
                                            }
                                            else
                                            {
                                                command.SW1 = response.SW1;
                                                command.SW2 = response.SW2;
                                            }
                                        }
                                        // Still true when the read failed, so a successful first
                                        // step is always followed by the signature request.
                                        if (goon)
                                        {
                                            if (use_signature)
                                            {
                                                // Default signature length 0x80, or byte 1 of
                                                // extra_request_data when present; the receive
                                                // buffer is sized for that many bytes plus the
                                                // status.
                                                int signaturelength = 0x80;
                                                if (command.ShouldSerializeextra_request_data() && command.extra_request_data.Length > 1)
                                                    signaturelength = command.extra_request_data[1];
                                                
                                                CommandApdu cmd_apdu_computedigitalsignature = 
                                                    new CommandApdu(0x00, 0x2a, 0x9e, 0x9a, signaturelength);
                                                byte[] ba_cmd_apdu_computedigitalsignature = cmd_apdu_computedigitalsignature.BinaryCommand;
                                                byte[] ba_receivebuffer = new byte[signaturelength + 2];
                                                int rawanswercda = sCardReader.Transmit(ba_cmd_apdu_computedigitalsignature, ba_receivebuffer);
                                                ResponseApdu respondcda = new ResponseApdu(ba_receivebuffer, rawanswercda);
                                                // The signature's own status is not copied into the
                                                // command, and it is only stored on 0x9000 with
                                                // data.
                                                if (respondcda.StatusWord == 0x9000 && respondcda.HasData)
                                                    command.response_signature = respondcda.GetData();
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    command.SW1 = response.SW1;
                                    command.SW2 = response.SW2;
                                }
                            }
                            else command.error = "invalid_response";
                        }
                        catch (Exception exc)
                        {
                            command.error = exc.Message;
                        }
                    }
                    else command.error = "nocard";
                }
                else if(test==ComparableSmartCardCommandTypes.ResetCard ||
                   test==ComparableSmartCardCommandTypes.AuthAck || 
                   test==ComparableSmartCardCommandTypes.AuthNack)
                {
                    // The relay state is cleared for these types even when no card is present.
                    lastvehid = 0;
                    // dtczusatz
                    T0T1Buffer = null;
                    lastDtcoProtocol = -1; // keine Ahnung welches Protokoll zur Gegenstelle verwendet wird
                    
                    if (!string.IsNullOrWhiteSpace(readerState.cardstate) &&
                    readerState.cardstate != "cardinitfailed" &&
                    readerState.cardstate != "nocard")
                    {
                        try
                        {
                            // Reconnecting with reset unpowers and re-powers the card;
                            // Connect_ISCard already catches its own exceptions.
                            Connect_ISCard(true,true);
                        }
                        catch (Exception)
                        { 
                        }
                    }
                    else command.error = "nocard";
                }
            }
            else
            {
                // An empty or whitespace type is the only case reported as "norequesttype".
                command.error = "norequesttype";
            }
            return command;
        }
    }
}
