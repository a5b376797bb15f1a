/*
 * Holds the user's server record and the player-info asset, and keeps them in step. Login,
 * GuestLogin and LogOut set the IsLogin and IsGuest flags and replace the user data, while the
 * property setters change single fields. Changes go through OnValueChanged, which first invokes
 * the listeners registered through the static AddListener and then calls UpdateUserProfile. That
 * method sends the profile to the server for a signed-in user or saves it to PlayerPrefs for a
 * guest. Wallet balances are read from and written to the wallet entries typed Credit and Point.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;

using VELSALIO.Model;
using VELSALIO.Web;
using Anaglyph.iVolf;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 414
#pragma warning disable 649

public class IVUserManager : SingletonMonoBehaviour<IVUserManager>
{
    [SerializeField]private IVPlayerInfoSO _playerInfo;
    /// <summary>
    /// Created in the constructor so getters work before any login, and replaced on login, logout
    /// and guest login.
    /// </summary>
    private User _user;

    #region event
    public static void AddListener(UnityAction listener)
    {
        // Calls made while quitting or before an instance exists are ignored.
        if (Quitting) return;
        if (IVUserManager.Instance == null) return;
        IVUserManager.Instance._onValueChanged.AddListener(listener);
    }

    public static void RemoveListener(UnityAction listener)
    {
        if (Quitting) return;
        if (IVUserManager.Instance == null) return;
        IVUserManager.Instance._onValueChanged.RemoveListener(listener);
    }

    private readonly UnityEvent _onValueChanged = new UnityEvent();

    private static void OnValueChanged()
    {
        if (Quitting) return;
        if (IVUserManager.Instance == null) return;

        IVUserManager.Instance._onValueChanged.Invoke();
        // Listeners run first, then the profile is saved or uploaded.
        IVUserManager.Instance.UpdateUserProfile();
    }

    public void UpdateUserProfile()
    {
        if(IsLogin && !IsGuest)
        {
            // The player info is copied into the user's profile in place before the whole user
            // record is uploaded; the response is ignored.
            _playerInfo.ToUserProfile(ref _user.profile);

            Api.UpdateUserSetting(
                _user,
                delegate (Api.Response res) {
                });
        }
        else if(IsGuest)
        {
            // A guest's player info is kept only on this device under the Player_Guest key; a
            // logged-out user saves nothing.
            PlayerPrefs.SetString("Player_Guest", _playerInfo.ToJson());
        }
    }
    #endregion

    #region private functions
    protected IVUserManager() 
    {
        _user = new User();
    }

    #endregion

    #region public funtions
    public void UpdateUser(User user)
    {
        _user = user;
        // Player info and game settings are loaded from the new profile before notifying, because
        // the notification writes player info back into the profile and uploads it.
        _playerInfo.FromUserProfile(_user.profile);
        IVGameSettingManager.SetGameSettingFromJson(_user.profile.settings);
        OnValueChanged();
    }

    public void Login(string jsonData)
    {
        // The _user field is set only through UpdateUser, so the crash metadata below reads from
        // the parsed object.
        var user = JsonConvert.DeserializeObject<User>(jsonData);

        // Flags are set before UpdateUser so its notification already sees a signed-in, non-guest
        // user and uploads the profile.
        IsGuest = false;
        IsLogin = true;

        UpdateUser(user);

        IVCrashReporter.SetMetaData(IVCrashReporter.MetaDataKey.User_ID, user.username);
        IVCrashReporter.SetMetaData(IVCrashReporter.MetaDataKey.Nickname, user.profile.nickname);
    }

    public void LogOut()
    {
        // Flags are cleared first, so the notification at the end neither uploads nor writes
        // PlayerPrefs.
        IsLogin = false;
        IsGuest = false;
  
        _user = new User();
        _playerInfo.Reset();
        OnValueChanged();
    }

    public void GuestLogin()
    {
        // With both flags set, the notification saves the fresh guest player info to PlayerPrefs.
        IsGuest = true;
        IsLogin = true;

        _user =  User.Guest();
        _playerInfo.Guest();
        IVGameSettingManager.ResetGameSetting();

        OnValueChanged();

        IVCrashReporter.SetMetaData(IVCrashReporter.MetaDataKey.User_ID, _user.username);
    }

    public void EarnPoint(string reason, int amount)
    {
        // Setting PointBalance in the callback notifies listeners and uploads the profile again.
        Api.EarnPoint(_user, reason, amount, (Api.Response res)=> 
        {
            if (res != null)
            {
                // Success is a status code starting with "20" or "30", for example 200 and 302;
                // 520 fails. The balance is only raised locally after the server answers.
                if(
                    res.statusCode.ToString().StartsWith("20") ||
                    res.statusCode.ToString().StartsWith("30")
                    )
                {
                    Debug.Log("@[EarnPoint] :: EarnPoint Complete !!!! ");
                    PointBalance += amount;
                }
                else
                {
                    Debug.Log("@[EarnPoint] :: EarnPoint Fail // Server error code : " + res.statusCode.ToString());
                }
            }
            else
            {
                Debug.Log("@[EarnPoint] :: EarnPoint Fail // res is null ");
            }
        });
    }
#endregion

#region getter/setter

    public string UUID { 
        get { return _user.uuid;} 
        set {
            _user.uuid = value;
            OnValueChanged();
        }
    }
    public string UserName {
        get { return _user.username; }
        set {
            _user.username = value;
            OnValueChanged();
        }
    }
    public string Email {
        get { return _user.email; }
        set {
            _user.email = value;
            OnValueChanged();
        }
    }
    public bool Authenticated {
        get { return _user.authenticated;}
        set {
            _user.authenticated = value;
            OnValueChanged();
        }
    }

    public string Nickname {
        get { return _playerInfo.nickname;}
        set {
            _playerInfo.nickname = value;
            OnValueChanged();

            // Player info holds the nickname for every user; only a signed-in user's profile is
            // refilled from it.
            IVCrashReporter.SetMetaData(IVCrashReporter.MetaDataKey.Nickname, _playerInfo.nickname);
        }
    }

    public string Emoji {
        get { return _playerInfo.profile;}
        set {
            _playerInfo.profile = value;
            OnValueChanged();
        }
    }

    public string Rank {
        get { return "-";}
        set {
            OnValueChanged();
        }
    }

    public string Rank_Yearly {
        get { return "-";}
        set {
            OnValueChanged();
        }
    }

    public string Rank_Monthly {
        get { return "-";}
        set {
            OnValueChanged();
        }
    }

    public int Play_Time {
        get { return 0;}
        set {
            OnValueChanged();
        }
    }

    public HandedOption Handed {
        get { return _playerInfo.handed;}
        set {
            _playerInfo.handed = value;
            OnValueChanged();
        }
    }

    public int Level {
        // Level and Tee are stored as enums and cast without a range check, so any int is accepted
        // as is.
        get { return (int)_playerInfo.level;}
        set {
            _playerInfo.level = (LevelOption)value;
            OnValueChanged();
        }
    }

    public int Tee {
        get { return (int)_playerInfo.tee;}
        set {
            _playerInfo.tee = (TeeOption)value;
            OnValueChanged();
        }
    }

    public int CreditBalance {
        get 
        {
            // Returns the balance of the first wallet typed Credit, or 0 when there are no wallets
            // or none matches.
            if(_user.wallets != null)
            {
                for(int i=0;i<_user.wallets.Length;i++)
                {
                    if(_user.wallets[i].type == "Credit")
                    {
                        return _user.wallets[i].balance;
                    }
                }
            }
            return 0;
        }
        set
        {
            // Negative values are clamped to 0, so setting -5 stores 0; every Credit wallet gets
            // the value, and listeners are notified even when none exists.
            if(value < 0) value = 0;
            if(_user.wallets != null)
            {
                for(int i=0;i<_user.wallets.Length;i++)
                {
                    if(_user.wallets[i].type == "Credit")
                    {
                        _user.wallets[i].balance = value;
                    }
                }
            }

            OnValueChanged();
        }
    }

    public int PointBalance {
        get 
        {
            // Same lookup as CreditBalance, for the first wallet typed Point.
            if(_user.wallets != null)
            {
                for(int i=0;i<_user.wallets.Length;i++)
                {
                    if(_user.wallets[i].type == "Point")
                    {
                        return _user.wallets[i].balance;
                    }
                }
            }
            return 0;
        }
        set
        {
            // Clamped and applied like CreditBalance, to every wallet typed Point.
            if(value < 0) value = 0;
            if(_user.wallets != null)
            {
                for(int i=0;i<_user.wallets.Length;i++)
                {
                    if(_user.wallets[i].type == "Point")
                    {
                        _user.wallets[i].balance = value;
                    }
                }
            }

            OnValueChanged();
        }
    }


    /// <summary>
    /// Logged out means both flags are false, a signed-in user has only IsLogin true, and a guest
    /// has both true.
    /// </summary>
    public bool IsLogin { get; private set; }
    public bool IsGuest { get; private set; }

    public IVPlayerInfoSO PlayerInfo {get{ return _playerInfo; }}

    /// <summary>
    /// Serializes the whole user record, including wallets and profile.
    /// </summary>
    public string ToJson(){ return JsonConvert.SerializeObject(_user); }
#endregion
}
