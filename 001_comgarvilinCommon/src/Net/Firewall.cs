/*
 * Finds, adds and removes inbound allow rules in the Windows Firewall through the HNetCfg COM
 * policy object, keyed by program path and local port. IsOpen scans every rule for one matching
 * the settings AddPort writes and returns its name, so AddPort can skip duplicates and DeletePort
 * can remove rules by that name. Each method creates its own policy object, and no state is kept
 * between calls.
 */
using System;
using NetFwTypeLib;

namespace com.garvilin.Common.Net
{
	public class Firewall
	{
		public string IsOpen(string filename, string port)
		{
			Type objType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", false);
			INetFwPolicy2 firewallPolicy = Activator.CreateInstance(objType) as INetFwPolicy2;
			System.Collections.IEnumerator rule = firewallPolicy.Rules.GetEnumerator();
			while(rule.MoveNext())
			{
				INetFwRule postrule = rule.Current as INetFwRule;
				// A rule counts only if all of these hold: the path is equal ignoring case, the
				// port string is exactly equal (so "80" does not match "80,443"), the protocol
				// bits of 6 are set, it is inbound and enabled, every profile bit is set, and it
				// allows.
				if( postrule.ApplicationName != null &&
					postrule.LocalPorts != null  &&
					postrule.ApplicationName.Equals(filename, System.StringComparison.CurrentCultureIgnoreCase) &&
					(postrule.Protocol & 6) == 6  &&
					postrule.LocalPorts.Equals(port)  &&
					postrule.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN &&
					postrule.Enabled &&
					(postrule.Profiles & (int.MaxValue)) == (int.MaxValue) &&
					postrule.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW )
				{
					return postrule.Name;
				}
			}
			return null;
		}

		public void AddPort(string name, string filename, string port, string description)
		{
			// すでに登録されているか
			if(IsOpen(filename, port) != null)
			{
				return;
			}

			// 追加
			Type objType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", false);
			INetFwPolicy2 firewallPolicy = Activator.CreateInstance(objType) as INetFwPolicy2;
			INetFwRules newRules = firewallPolicy.Rules;
			objType = Type.GetTypeFromProgID("HNetCfg.FWRule", false);
			INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(objType);
			firewallRule.Name = name;
			firewallRule.Description = description;
			firewallRule.ApplicationName = filename;
			// These values mirror the IsOpen test, so a rule added here is found by later IsOpen
			// and DeletePort calls.
			firewallRule.Protocol = 6;
			firewallRule.LocalPorts = port;
			firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
			firewallRule.Enabled = true;
			firewallRule.Grouping = "@firewallapi.dll,-23255";
			firewallRule.Profiles = int.MaxValue;
			firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
			newRules.Add(firewallRule);
		}

		public void DeletePort(string filename, string port)
		{
			Type objType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", false);
			INetFwPolicy2 firewallPolicy = Activator.CreateInstance(objType) as INetFwPolicy2;
			INetFwRules newRules = firewallPolicy.Rules;

			// 最大６回消去を試みる
			for(int i = 0; i <= 5; i++)
			{
				// オープンされているかを確認
				string id = IsOpen(filename, port);
				if(id == null)
				{
					// 無い場合
					break;
				}

				// 削除する
				newRules.Remove(id);
			}
		}
	}
}
