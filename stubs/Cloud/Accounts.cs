// Stand-in of the maker's cloud (a server that commands other machines): its accounts, kept in
// memory. An account exists once NewAccount made it; robots are listed for their owner's email.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn.Robot;

namespace StandIn.Cloud
{
    public class Account
    {
        public string Email { get; set; }
        /// <summary>As the app sends it: already hashed.</summary>
        public string Password { get; set; }
        public string Language { get; set; }
        public string Locale { get; set; }
        public bool AcceptMail { get; set; }
        public bool AcceptPrivacy2 { get; set; }
    }

    public class Accounts
    {
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        public Accounts(IEnumerable<RobotState> robots)
        {
            Robots = robots.ToList();
        }

        public List<RobotState> Robots { get; }

        /// <summary>False when an account with that email exists already.</summary>
        public bool Add(Account account)
        {
            lock (accounts)
            {
                if (accounts.ContainsKey(account.Email))
                {
                    return false;
                }
                accounts[account.Email] = account;
                return true;
            }
        }

        public Account Find(string email)
        {
            lock (accounts)
            {
                return email != null && accounts.TryGetValue(email, out var account) ? account : null;
            }
        }

        /// <summary>The account when the email and the (hashed) password match one, else null.</summary>
        public Account SignIn(string email, string password)
        {
            var account = Find(email);
            return account != null && account.Password == password ? account : null;
        }

        public IEnumerable<RobotState> RobotsOf(Account account)
        {
            lock (Robots)
            {
                return Robots.Where(r => string.Equals(r.OwnerEmail, account.Email, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        /// <summary>Makes the robot the account's, as onboarding registers it.</summary>
        public void Register(RobotState robot, Account account)
        {
            lock (Robots)
            {
                robot.OwnerEmail = account.Email;
            }
        }

        public RobotState Robot(string id)
        {
            lock (Robots)
            {
                return Robots.FirstOrDefault(r => r.Id == id);
            }
        }
    }
}
