// Stand-in of the maker's cloud (a server that commands other machines): its accounts, kept in
// memory. An account exists once NewAccount made it; robots are listed for their owner's email.
// Given a data folder, it keeps the accounts and the robots' owners, names and local passwords in
// cloud.json there, read at start and written on each change, so they outlive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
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
        private readonly string file;

        /// <summary>The robots of the command line; with a data folder, what is kept there wins.</summary>
        public Accounts(IEnumerable<RobotState> robots, string dataFolder)
        {
            Robots = robots.ToList();
            if (dataFolder == null)
            {
                return;
            }
            file = Path.Combine(dataFolder, "cloud.json");
            if (File.Exists(file))
            {
                var kept = JsonConvert.DeserializeObject<Kept>(File.ReadAllText(file));
                kept.Accounts.ForEach(a => accounts[a.Email] = a);
                foreach (var owned in kept.Robots)
                {
                    var robot = Robot(owned.Id);
                    if (robot != null)
                    {
                        robot.OwnerEmail = owned.OwnerEmail;
                        robot.SetName(owned.Name);
                        robot.LocalRobotPassword = owned.LocalRobotPassword;
                        robot.LocalRobotPasswordTimestamp = owned.LocalRobotPasswordTimestamp;
                    }
                }
            }
            Robots.ForEach(r => r.Changed += (robot, change) =>
            {
                if (change.RobotName != null)
                {
                    Save();
                }
            });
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
                Save();
                return true;
            }
        }

        /// <summary>Writes the accounts and the robots' owners, names and local passwords to the data folder, if one was given: call it after changing them.</summary>
        public void Save()
        {
            if (file == null)
            {
                return;
            }
            lock (accounts)
            {
                lock (Robots)
                {
                    var kept = new Kept
                    {
                        Accounts = accounts.Values.ToList(),
                        Robots = Robots.Select(r => new Kept.Owned
                        {
                            Id = r.Id,
                            Name = r.Name,
                            OwnerEmail = r.OwnerEmail,
                            LocalRobotPassword = r.LocalRobotPassword,
                            LocalRobotPasswordTimestamp = r.LocalRobotPasswordTimestamp,
                        }).ToList(),
                    };
                    File.WriteAllText(file, JsonConvert.SerializeObject(kept, Formatting.Indented));
                }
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
            Save();
        }

        public RobotState Robot(string id)
        {
            lock (Robots)
            {
                return Robots.FirstOrDefault(r => r.Id == id);
            }
        }

        /// <summary>What the data folder keeps.</summary>
        private class Kept
        {
            public List<Account> Accounts { get; set; } = new List<Account>();
            public List<Owned> Robots { get; set; } = new List<Owned>();

            public class Owned
            {
                public string Id { get; set; }
                public string Name { get; set; }
                public string OwnerEmail { get; set; }
                public string LocalRobotPassword { get; set; }
                public DateTime? LocalRobotPasswordTimestamp { get; set; }
            }
        }
    }
}
