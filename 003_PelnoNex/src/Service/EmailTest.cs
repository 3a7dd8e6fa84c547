/*
 * Sends a test email on a background thread using the configured SMTP settings and reports
 * progress through OnStateChange, always with state code 2. Test stores the text and starts
 * ntTest. That method creates or reconfigures one shared SmtpClient, builds the recipient list
 * from Replicants and starts an asynchronous send. smtp_cl_SendCompleted clears CurrentSending,
 * disposes the message and reports the result, and Reset cancels a pending send and joins the
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Net.Mail;
using System.Net;

namespace PelnoNex.Service
{
    class EmailTest
    {
        bool CurrentSending = false;
        SmtpClient smtp_cl = null;

        public string subject { get; set; }
        public string content { get; set; }

        public string Host { get; set; }
        public int Port { get; set; }
        public bool SSL { get; set; }
        public string User { get; set; }
        public string Pass { get; set; }
        public string Replicants { get; set; }
        public string Sender { get; set; }

        /// <summary>
        /// The arguments give the step result, whether the step has ended, and whether the whole
        /// test succeeded. "Senden ..." is reported as true, false, false, success as true, true,
        /// true, and any failure as false, true, false.
        /// </summary>
        internal delegate void OnStateChangeDelegate(int CurrentStateCode,bool CurrentStateCodeResult,bool ExitState,bool OverallState,string Message);
        internal event OnStateChangeDelegate OnStateChange;

        Thread _t = null;

        /// <summary>
        /// SendAsyncCancel makes SendCompleted run with Cancelled set, and that path reports
        /// nothing through OnStateChange.
        /// </summary>
        internal void Reset()
        {
            if (CurrentSending == true)
            {
                smtp_cl.SendAsyncCancel();
                CurrentSending = false;
            }

            if (_t != null)
            {
                try
                {
                    if (_t.Join(3000) == false) { _t.Abort(); }
                }
                catch { }
                _t = null;
            }
        }

        internal void Test(string Subject, string Content)
        {
            subject = Subject;
            content = Content;

            _t = new Thread(ntTest);
            _t.Start();
        }
        internal void ntTest()
        {
            // The client is created once and reused, so SendCompleted is subscribed only once.
            // Later tests just overwrite the connection settings.
            if (smtp_cl == null)
            {
                smtp_cl = new SmtpClient(Host,Port);
                smtp_cl.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp_cl.UseDefaultCredentials = false;
                smtp_cl.SendCompleted += smtp_cl_SendCompleted;
                smtp_cl.EnableSsl = SSL;
                smtp_cl.Credentials = new NetworkCredential(User, Pass);
            }
            else
            {
                smtp_cl.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp_cl.UseDefaultCredentials = false;
                smtp_cl.Host =Host;
                smtp_cl.Port = Port;
                smtp_cl.EnableSsl = SSL;
                smtp_cl.Credentials = new NetworkCredential(User, Pass);
            }

            char tc = ';';
            if (Replicants.Contains(";")) { tc = ';'; }
            else if(Replicants.Contains(",")) { tc = ','; }
            else if (Replicants.Contains("|")) { tc = '|'; }

            List<string> RP = new List<string>();
            foreach (string em in (Replicants.Split(tc)))
            {
                // Blank entries pass this test but are not added. Duplicates are dropped after
                // trimming, and entries failing NavValidate.EMAIL are silently skipped.
                if (NavValidate.EMAIL(em.Trim()) == true || em.Trim() == "")
                {
                    if (em.Trim() != "" && !RP.Contains(em.Trim())) { RP.Add(em.Trim()); }
                }
            }
            string[] mailTO = RP.ToArray();

            if (mailTO.Length == 0)
            {
                if (OnStateChange != null) { OnStateChange(2, false, true, false, "Senden fehlgeschlagen: keine gültigen Empfänger"); }
                return;
            }

            // The message stays alive while the send runs; smtp_cl_SendCompleted disposes it.
            MailMessage mail = new MailMessage(Sender, mailTO[0], subject, content);
            // The first address goes to the constructor, so only the remaining ones are added
            // here.
            for (int i = 1; i < mailTO.Length; i++) { mail.To.Add(mailTO[i]); }

            CurrentSending = true;

            try
            {
                // Passing the message as userState is what lets the completion handler find and
                // dispose it.
                object userState = mail;
                smtp_cl.SendAsync(mail, userState);

                if (OnStateChange != null) { OnStateChange(2, true, false, false, "Senden ..."); }
            }
            catch (Exception ex)
            {
                if (OnStateChange != null) { OnStateChange(2, false, true, false, "Senden fehlgeschlagen: " + ex.Message); }
            }
        }

        private void smtp_cl_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            CurrentSending = false;
            ((MailMessage)e.UserState).Dispose();

            if (e.Cancelled == false)
            {
                if (e.Error != null)
                {
                    if (OnStateChange != null) { OnStateChange(2, false, true, false, "Senden fehlgeschlagen: " + e.Error.Message); }
                }
                else
                {
                    if (OnStateChange != null) { OnStateChange(2, true, true, true, "Senden erfolgreich."); }
                }
            }
        }
    }
}
