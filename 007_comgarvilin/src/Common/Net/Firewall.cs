/*
 * Reads and edits Windows Firewall rules through the FirewallAPI COM objects, creating each object
 * by ProgID and treating a failed creation as absence. IsOpen scans the policy's rules for an
 * enabled, inbound TCP allow rule that is bound to a given program path and port string and covers
 * all profiles, and it returns that rule's name. AddPort calls IsOpen first and adds a rule of
 * exactly that shape only when none matches. DeletePort repeatedly asks IsOpen for a matching name
 * and removes the rule by that name.
 */
using System;
using NetFwTypeLib;
using com.garvilin.Common.Log;

namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ファイヤーウォール
    /// </summary>
    public class Firewall
    {
        /// <summary>
        /// Creates a FirewallAPI COM object, or null where that COM class is absent.
        /// </summary>
        private static object Create(string progID)
        {
            // Because throwOnError is true, an unregistered ProgID throws just like a failed
            // instantiation. Both are logged at Info level, so the caller only ever sees null.
            try
            {
                return Activator.CreateInstance(Type.GetTypeFromProgID(progID, true));
            }
            catch (Exception e)
            {
                LogWriter.Instance.Out("Firewall: " + progID + ": " + e.Message, LogWriter.LogLevel.Info);
                return null;
            }
        }

        /// <summary>
        /// 設定されている
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <param name="port">ポート</param>
        /// <returns>名前</returns>
        public string IsOpen(string filename, string port)
        {
            // A null policy means the COM class could not be created, and the method answers null
            // just as if no rule matched.
            var firewallPolicy = Create("HNetCfg.FwPolicy2") as INetFwPolicy2;
            if (firewallPolicy == null)
            {
                return null;
            }
            // Each check below rejects a rule with continue. The first rule that passes every
            // check wins, and its name is what DeletePort later removes by.
            foreach (var rule in firewallPolicy.Rules)
            {
                var inboundRule = rule as INetFwRule;
                // Rules without a program path or local ports are skipped before the string
                // comparisons, which would otherwise dereference null.
                if (inboundRule.ApplicationName == null)
                {
                    continue;
                }
                if (inboundRule.LocalPorts == null)
                {
                    continue;
                }
                // Program paths compare case-insensitively under the current culture, so
                // C:\App\X.exe matches c:\app\x.exe.
                if (!inboundRule.ApplicationName.Equals(filename, StringComparison.CurrentCultureIgnoreCase))
                {
                    continue;
                }
                if ((inboundRule.Protocol & (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP) != (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP)
                {
                    continue;
                }
                // Ports compare as exact strings, so "80" matches only a rule whose LocalPorts is
                // exactly "80", not a list or range that contains 80.
                if (!inboundRule.LocalPorts.Equals(port))
                {
                    continue;
                }
                if (inboundRule.Direction != NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN)
                {
                    continue;
                }
                if (!inboundRule.Enabled)
                {
                    continue;
                }
                // The rule's profile mask must contain every bit of the all-profiles value, so a
                // rule limited to one profile is ignored.
                if ((inboundRule.Profiles & (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL) != (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL)
                {
                    continue;
                }
                if (inboundRule.Action != NET_FW_ACTION_.NET_FW_ACTION_ALLOW)
                {
                    continue;
                }
                // Only the first match is returned; any duplicates are left for DeletePort's loop
                // to find on later passes.
                return inboundRule.Name;
            }
            return null;
        }

        /// <summary>
        /// ポートを開く
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="port">ポート</param>
        /// <param name="description">説明文</param>
        public void AddPort(string name, string filename, string port, string description)
        {
            // Returning early when a matching rule already exists keeps repeated calls from
            // stacking identical rules.
            if (IsOpen(filename, port) != null)
            {
                return;
            }

            var firewallPolicy = Create("HNetCfg.FwPolicy2") as INetFwPolicy2;

            // Both COM objects must exist. If either failed to create, nothing is added and
            // nothing is reported to the caller.
            var rule = Create("HNetCfg.FWRule") as INetFwRule;
            if (firewallPolicy == null || rule == null)
            {
                return;
            }

            // These fields are set to exactly the values that IsOpen checks, so a rule added here
            // is found afterwards by IsOpen and DeletePort.
            rule.Name = name;
            rule.Description = description;
            rule.ApplicationName = filename;
            rule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            rule.LocalPorts = port;
            rule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            rule.Enabled = true;
            rule.Grouping = "@firewallapi.dll,-23255";
            rule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL;
            rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;

            firewallPolicy.Rules.Add(rule);
        }

        /// <summary>
        /// ポートを閉じる
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <param name="port">ポート</param>
        public void DeletePort(string filename, string port)
        {
            var firewallPolicy = Create("HNetCfg.FwPolicy2") as INetFwPolicy2;

            // Each pass removes the first rule that IsOpen still reports. The loop stops when none
            // remains or once the counter passes 5, which allows at most six removals.
            var i = 0;
            do
            {
                var name = IsOpen(filename, port);
                if (name == null)
                {
                    break;
                }
                // Remove takes the rule name returned by IsOpen, so the name is the only link
                // between the search and the removal.
                firewallPolicy.Rules.Remove(name);
                i++;
            } while (i <= 5);
        }
    }
}
