/*
 * Holds account settings for the device. The plain fields are in-memory login data, while each
 * property reads or writes a PlayerPrefs key, so those values persist across sessions; inf lazily
 * creates the single shared instance.
 */
using UnityEngine;

class AccountInfo{
	static AccountInfo _inf;

	public SDKLoginInfo sdkLoginInfo ;
	public string loginAwardCode = string.Empty;
	public string idfa = string.Empty;

	public string gameID="0";
	public string channelID="0";
	public string krChannelID = string.Empty;
	public string displayName = string.Empty;
	
	public bool bind{
		get{return PlayerPrefs.GetInt("account_bind",0)==1;}
		set{PlayerPrefs.SetInt("account_bind",value?1:0);}
	}

	public bool open{
		get{return PlayerPrefs.GetInt("account_open",0)==1;}
		set{PlayerPrefs.SetInt("account_open",value?1:0);}
	}

	public bool sign{
		get{return PlayerPrefs.GetInt("account_sign",0)==1;}
		set{PlayerPrefs.SetInt("account_sign",value?1:0);}
	}

	public int vistorTenPickCount{
		get{return PlayerPrefs.GetInt("account_10pick",0);}
		set{
			// Writes are ignored unless the account is a visitor; reads work either way.
			if(!visitor)return;
			if(value==2){}
			PlayerPrefs.SetInt("account_10pick",value);
		}
	}

	public bool visitor{
		// Defaults to true when the key was never written, so a fresh install counts as a visitor.
		get{return PlayerPrefs.GetInt("account_visitor",1)==1;}
		set{PlayerPrefs.SetInt("account_visitor",value?1:0);}
	}
	public string vname{
		get{return PlayerPrefs.GetString("account_vname",string.Empty);}
		set{PlayerPrefs.SetString("account_vname",value);}
	}

	public string name{
		get{return PlayerPrefs.GetString("account_name",string.Empty);}
		// A non-empty name also marks the account as signed in.
		set{if(!string.IsNullOrEmpty(value))sign=true;PlayerPrefs.SetString("account_name",value);}
	}
	public string pwd{
		get{return PlayerPrefs.GetString("account_pwd",string.Empty);}
		set{PlayerPrefs.SetString("account_pwd",value);}		
	}
	public int serverid{
		get{return PlayerPrefs.GetInt("account_serverid",1);}
		set{PlayerPrefs.SetInt("account_serverid",value);}			
	}

	/// <summary>
	/// Only resets sign; the stored name, password and visitor flag remain.
	/// </summary>
	public void Clear(){
		sign = false;
	}

	/// <summary>
	/// An empty pwd marks a visitor login and records the name as vname too; e.g. Set("abc") stores
	/// visitor true, vname and name "abc", pwd empty.
	/// </summary>
	public void Set(string name,string pwd = ""){
		visitor = pwd.Length==0;
		if(visitor)this.vname = name;
		this.name = name;
		this.pwd = pwd;
	}

	public static AccountInfo inf
	{
		get
		{
			if(_inf==null){_inf = new AccountInfo();}
			return _inf;
		}
	}
	
}
