/*
 * Lets the player choose how to transfer data: through a Facebook account or through the
 * device-transfer popup. Awake resets the shared FacebookInfoDao state, asks
 * FacebookTransferHelper whether a Facebook login exists, and shows either the login button or the
 * logout button with a linking label. Login and logout each send the Facebook info through
 * FacebookInfoDao.Using, wait for it, then branch on FbRegistStatus to show a message or a
 * follow-up popup. Logout clears the stored login state before its request. OnDestroy resets the
 * dao again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrasferSelectionPopup : MonoBehaviour
{
  
  // フェイスブックボタンを表示する
  private GameObject facebookLoginButton;
  
  // フェイスブックログアウトボタンを表示する
  private GameObject facebookLogoutButton;
  
  // 連携中の連携中ラベルを表示する
  private GameObject facebookLinkingLabel;

  /// <summary>
  /// Awake メソッド
  /// </summary>
  void Awake()
  {
    FacebookInfoDao.Reset();
    // ボタン、アイコン、ラベルを取得する
    Transform btnFacebookLogin = transform.Find("ButtonFbLogin");
    Transform btnFacebookLogout = transform.Find("ButtonFbLogout");
    Transform labelFacebookLinking = transform.Find("LabelLinking");
    // ボタン、アイコン、ラベルをセットする
    if (btnFacebookLogin != null && btnFacebookLogout != null && labelFacebookLinking != null)
    {
      facebookLoginButton = btnFacebookLogin.gameObject;
      facebookLogoutButton = btnFacebookLogout.gameObject;
      facebookLinkingLabel = labelFacebookLinking.gameObject;
      FacebookTransferHelper ftp = new FacebookTransferHelper();
      // The callback sets all three objects together, so either the login button or the logout
      // button with its label is visible after it runs.
      ftp.LoginCheck(true, delegate(bool isSuccess)
      {
        // ログインしていない場合
        if (isSuccess == false)
        {
          facebookLoginButton.SetActive(true);
          facebookLogoutButton.SetActive(false);
          facebookLinkingLabel.SetActive(false);
        }
        // ログインしている場合
        else
        {
          facebookLoginButton.SetActive(false);
          facebookLogoutButton.SetActive(true);
          facebookLinkingLabel.SetActive(true);
        }
      });
    }
  }

  // フェイスブック引継ぎボタンのときに行う処理
  public void OnFacebookTransferButton()
  {
    FacebookTransferHelper ftp = new FacebookTransferHelper();
    ftp.ButtonFacebookLogin(delegate(bool isSuccess)
    {
      // The popup is closed whatever the login result; only a successful login goes on to
      // LoginTask.
      CommonPopupManager.ClosePopup();
      // ログイン成功時のみ
      if (isSuccess == true)
      {
        StartCoroutine(LoginTask());
      }
    });
  }
  
  // ログインタスク処理を行う
  private IEnumerator LoginTask()
  {
    // フェイスブック情報をセットする
    // リトライポップアップ用
    Dictionary<string, object> sendDic = new Dictionary<string, object>();
    // AddFacebookInfo returns the dictionary to send, which replaces the empty one created above.
    sendDic = FacebookTransferHelper.AddFacebookInfo(sendDic);
    yield return StartCoroutine(FacebookInfoDao.Using(sendDic));
    // Per the case comments: 0 means no stored Facebook info, 1 registered, 2 asks to overwrite
    // and 3 linking failed. Cases 0 and 3 share one message, and any other value shows nothing.
    switch (FacebookInfoDao.FbRegistStatus)
    {
      // フェイスブック情報がないため、初期化するか新規で登録していただきます
      case 0:
        // ポップアップを表示する
        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFbError1Message, null);
        break;
      // フェイスブック情報を登録しました
      case 1:
        // ポップアップを表示する
        GameObject transferFbCpPopupObject = Resources.Load<GameObject>("Prefabs/Popup/TransferFbCompletePopup");
        CommonPopupManager.ShowPopup(transferFbCpPopupObject);
        break;
      // フェイスブック情報は上書きしますか
      case 2:
        // ポップアップを表示する
        GameObject transferFbCfPopupObject = Resources.Load<GameObject>("Prefabs/Popup/TransferFbConfirmPopup");
        GameObject gameObject = CommonPopupManager.ShowPopup(transferFbCfPopupObject);
        // 属性名を渡す
        gameObject.GetComponent<TransferFbConfirmPopup>().SetFbProfile(FacebookInfoDao.NewFirstName, FacebookInfoDao.NewLastName);
        break;
      // Facebok情報との紐付けに失敗しました
      case 3:
        // ポップアップを表示する
        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFbError1Message, null);
        break;
    }
  }
  
  // フェイスブックログアウトボタンのときに行う処理
  public void OnFacebookLogoutButton()
  {
    CommonPopupManager.ClosePopup();
    GameObject prefabObject = Resources.Load<GameObject>("Prefabs/Popup/TransferUnlockFbConfirmPopup");
    CommonPopupManager.ShowPopup(prefabObject);
  }
  
  // Facebookのログアウトを行う
  public void Logout()
  {
    CommonPopupManager.ClosePopup();
    StartCoroutine(LogoutTask());
  }
  
  // ログアウトタスク処理を行う
  public IEnumerator LogoutTask()
  {
    // ファイル出力情報をセットする
    SessionData.Set<int>(SessionDataKey.FACEBOOK_LOGIN_STATE, 0);
    // フェイスブック情報をセットする
    // リトライポップアップ用
    Dictionary<string, object> sendDic = new Dictionary<string, object>();
    // The login state is already 0 before this request. Only status 1 also calls FbLogout and
    // shows the logout message; other statuses show the error and leave that state at 0.
    sendDic = FacebookTransferHelper.AddFacebookInfo(sendDic);
    yield return StartCoroutine(FacebookInfoDao.Using(sendDic));
    switch (FacebookInfoDao.FbRegistStatus)
    {
      case 0:
        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFbError1Message, null);
        break;
      case 1:
        // ログアウト処理
        FacebookTransferHelper ftp = new FacebookTransferHelper();
        ftp.FbLogout();
        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFbLogoutMessage, null);
        break;
      case 2:
        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFbError1Message, null);
        break;
      case 3:
        CommonPopupManager.ShowSmallPopupMessage(Message.TransferFbError1Message, null);
        break;
    }
  }
  
  // 機種引き継ぎボタンのときに行う処理
  public void OnTransferButton()
  {
    CommonPopupManager.ClosePopup();
    // This selection popup is closed before the device-transfer popup opens.
    GameObject prefabObject = Resources.Load<GameObject>("Prefabs/Popup/TransferPopup");
    CommonPopupManager.ShowPopup(prefabObject);
  }

  // 機種引き継ぎのダイアログを閉じる
  public void OnCloseButton()
  {
    //ポップアップ閉じる
    CommonPopupManager.ClosePopup();
  }
  
  private void OnDestroy()
  {
    // Together with the reset in Awake, the shared dao state is cleared both when this popup is
    // created and when it is destroyed.
    FacebookInfoDao.Reset();
  }
}
