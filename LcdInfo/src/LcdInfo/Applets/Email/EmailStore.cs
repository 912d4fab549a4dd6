/*
 * Keeps one shared list of email accounts, created on first access to Instance; building it adds
 * one account and updates it right away.
 */
using System.Collections.Generic;

namespace LcdInfo.Applets.Email {
    internal class EmailStore {
        private static EmailStore _Instance;

        public static EmailStore Instance {
            get {
                // The store is built on first read, so its account setup runs then.
                if (_Instance == null) {
                    _Instance = new EmailStore();
                }

                return _Instance;
            }
        }

        private List<EmailAccount> _Accounts;
        public List<EmailAccount> Accounts {
            // Returns the list itself, so callers' edits are seen by every user.
            get { return _Accounts; }
        }


        public EmailStore() {
            this._Accounts = new List<EmailAccount>();
            var acct = new EmailAccount("127.0.0.1", "spam", "YOUR_PASSWORD", false);
            this._Accounts.Add(acct);
            acct.Update();
        }

    }
}
