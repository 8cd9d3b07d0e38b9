/*
 * Gives callers one shared account source chosen by login mode. AccountAccessorManager keeps a
 * static instance built by the first GetInstance(loginMode) call. Only Utopia gets a working
 * ExpressAccountAccessor: Desktop and AldenoOnline throw from the constructor, and any other mode
 * leaves the accessor null, so every lookup returns null. The manager forwards GetAccounts,
 * GetById and GetByName to the abstract AccountAccessor and treats an empty account list as an
 * error. AldenoAccount is the result type and raises PropertyChanged when Name or HasChildren is
 * set.
 */
using weldeRel.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BusinessLogic.Account
{
    public abstract class AccountAccessor
    {
        public abstract IEnumerable<AldenoAccount> GetAccounts();



        public abstract AldenoAccount GetById(long accountId);

        public abstract AldenoAccount GetByName(string name);
       
    }



    public class AccountAccessorManager
    {
        private static AccountAccessorManager accountAccessorManager = null;


        private AccountAccessor accountAccessor {get;set;}


        public AccountAccessorManager(Enums.LoginMode loginMode)
        {
            if(loginMode == Enums.LoginMode.Desktop)
            {
                throw new NotImplementedException("Account is not implemented for Desktop");
            }
            else if (loginMode == Enums.LoginMode.AldenoOnline)
            {
                throw new NotImplementedException("Account is not implemented for EFCO");
            }
            else if(loginMode == Enums.LoginMode.Utopia)
            {
                accountAccessor = new ExpressAccountAccessor();
            }


        }

        /// <summary>
        /// Only the first call's loginMode is used; later calls return the stored instance even if
        /// a different mode is passed. If the constructor throws, nothing is stored, and the next
        /// call tries again.
        /// </summary>
        public static AccountAccessorManager GetInstance(Enums.LoginMode loginMode)
        {
            if(accountAccessorManager == null)
            {
                accountAccessorManager = new AccountAccessorManager(loginMode);
            } 
            return accountAccessorManager;
        }


        /// <summary>
        /// Throws unless GetInstance(loginMode) has already created the instance.
        /// </summary>
        public static AccountAccessorManager GetInstance()
        {
            if (accountAccessorManager == null)
            {
                throw new Exception("please initialize accountAccessorManager object before using it");
            }
          
            return accountAccessorManager;
        }

        public IEnumerable<AldenoAccount> GetAccounts()
        {
            if (accountAccessor == null)
            {
                return null;
            }
            var accounts = accountAccessor.GetAccounts();
            // Count() walks the sequence once to test it, and returning it means the caller walks
            // it again. Both null and empty end in an exception, while a missing accessor returns
            // null instead.
            if(accounts == null || accounts.Count() == 0)
            {
                throw new Exception("User does not have access to any accounts");
            }

            return accounts;
        }

        public AldenoAccount GetById(long accountId)
        {
            if (accountAccessor == null)
            {
                return null;
            }

            return accountAccessor.GetById(accountId);
        }

        public AldenoAccount GetByName(string name)
        {
            if (accountAccessor == null)
            {
                return null;
            }

            return accountAccessor.GetByName(name);
        }

       
    }
    public class AldenoAccount : INotifyPropertyChanged
    {
        string name;
        bool hasChildren;

        /// <summary>
        /// Id and AccountId are plain properties and raise no PropertyChanged, unlike Name and
        /// HasChildren.
        /// </summary>
        public long Id { get;set; }

        public long AccountId { get; set; }
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.Changed("Name");
            }
        }

        public bool HasChildren
        {
            get { return this.hasChildren; }
            set
            {
                this.hasChildren = value;
                this.Changed("HasChildren");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; listeners receive the property name exactly as
        /// passed.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
