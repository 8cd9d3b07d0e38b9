/*
 * Reads accounts for Utopia mode from the ExpressApiClient singleton, fetched again on every
 * access of apiClient, and turns its nodes into AldenoAccount objects. GetAccounts lists account
 * nodes, GetById asks for one node and falls back to scanning the full node list, and GetByName
 * searches the result of GetAccounts.
 */
using ExpressApiClient;
using ExpressApiClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessLogic.Account
{
    public class ExpressAccountAccessor : AccountAccessor
    {
        private ExpressApiClient.ExpressApiClient apiClient
        {
            get { return ExpressApiClient.ExpressApiClient.GetInstance(); }
        }

        public override IEnumerable<AldenoAccount> GetAccounts()
        {
            IEnumerable<ExpressApiClient.Models.ExpressNode> nodes = apiClient.GetNodes();
            if (nodes == null)
            {
                return null;
            }
            // Only nodes with accountID above zero count as accounts. Id comes from parsing the
            // string node id, so "42" gives 42.
            return from n in nodes
                   where n.accountID > 0
                   select new AldenoAccount { Id = Convert.ToInt64(n.id), AccountId = n.accountID, Name = n.name, HasChildren = n.hasChildren };
        }

        public override AldenoAccount GetById(long nodeId)
        {
            var acct = apiClient.GetNode(nodeId);
            // A missing node, or a node of another type, is retried through
            // GetAccountWthoutPermissions rather than returning null at once.
            if(acct == null || acct.systemType != ExpressNodeType.Account)
            {
                return GetAccountWthoutPermissions(nodeId);
            }
            return new AldenoAccount { Id = Convert.ToInt64(acct.id), AccountId = acct.accountID, Name = acct.name, HasChildren = acct.hasChildren };
        }

        private AldenoAccount GetAccountWthoutPermissions(long nodeId)
        {
            var nodes = apiClient.GetNodes();
            // Matches by string, so nodeId 42 looks for id "42", and the node must also be of type
            // Account.
            var acct = nodes?.FirstOrDefault(n => n.id == nodeId.ToString() && n.systemType == ExpressNodeType.Account);
            if(acct == null)
            {
                return null;
            }

            return new AldenoAccount { Id = Convert.ToInt64(acct.id), AccountId = acct.accountID, Name = acct.name, HasChildren = acct.hasChildren };
        }

        /// <summary>
        /// Exact, case-sensitive name match; with duplicate names the first account in list order
        /// wins.
        /// </summary>
        public override AldenoAccount GetByName(string name)
        {
            var accounts = GetAccounts();
            if (accounts == null)
            {
                return null;
            }
            return accounts.Where(item => item.Name == name).FirstOrDefault();
        }



    }
}
