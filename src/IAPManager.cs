using System;
using System.Text;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Unity.Services.Core;
using Unity.Services.Authentication;
using UnityEngine.Networking;
#if UNITY_ANDROID
using UnityEngine.Android;
#endif

public class IAPManager : MonoBehaviour, IDetailedStoreListener
{
    public static IAPManager Instance;
    private IStoreController controller;
    public NamedImage[] AssetIcons;
    private IAppleAuthManager appleAuthManager;

    public async void Awake()
    {
        Instance = this;

        this.appleAuthManager = new AppleAuthManager(new PayloadDeserializer());

        StandardPurchasingModule.Instance().useFakeStoreAlways = false;
        StandardPurchasingModule.Instance().useFakeStoreUIMode = FakeStoreUIMode.Default;

        try {
            await UnityServices.InitializeAsync();
        }
        catch (Exception e)
        {
            Debug.LogError("UnityServices initialize failed: " + e.Message);
        }

        try
        {
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
        }
        catch (Exception e)
        {
            Debug.LogError("Anonymous Sign In failed: " + e.Message);
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, ProductCatalog.LoadDefaultCatalog());
        UnityPurchasing.Initialize(this, builder);
    }

    public void Update()
    {
        if (this.appleAuthManager != null)
        {
            this.appleAuthManager.Update();
        }
    }

    public bool IsLoginToAppleSupported() {
        return false;
    }

    public void LoginToApple() {
        Debug.Log( "LoginToApple" );
        var loginArgs = new AppleAuthLoginArgs(LoginOptions.None);

        this.appleAuthManager.LoginWithAppleId(loginArgs, 
            credential => {
                var appleIdCredential = credential as IAppleIDCredential;
                if (appleIdCredential != null) {
                    var idToken = Encoding.UTF8.GetString(
                        appleIdCredential.IdentityToken,
                        0,
                        appleIdCredential.IdentityToken.Length);
                    var authorizationCode = Encoding.UTF8.GetString(
                        appleIdCredential.AuthorizationCode,
                        0,
                        appleIdCredential.AuthorizationCode.Length
                    );
                    Debug.Log("Sign-in with Apple successfully done.");
                    // Send JWToken and authorization code to server
                    var msg = new LoginMessage();
                    msg.authType = AuthTypes.Apple;
                    msg.identity = idToken;
                    msg.authorization = authorizationCode;
                    NetworkManager.Instance.SendMessage(msg);
                }
                else
                {
                    NetworkManager.Instance.SetLoginError("Apple Login failed");
                }
            },
            error => {
                NetworkManager.Instance.SetLoginError("Apple Login not supported");
            });
    }

    public Texture2D GetAssetIcon(string type) {
        foreach ( NamedImage n in AssetIcons ) {
            if ( n.name == type ) {
                return n.image;
            }
        }
        return null;
    }

    public void OnInAppPurchaseResultMessage( byte type, System.Object o) {
        InAppPurchaseResultMessage msg = (InAppPurchaseResultMessage) o;
        Debug.Log("IAPManager - OnInAppPurchaseResultMessage productId=[" + msg.productId + "] transactionId=[" + msg.transactionId + "]" );
        Product product = controller.products.WithID(msg.productId);
        controller.ConfirmPendingPurchase(product);
    }

    public void InitiatePurchase(Product product) {
        Debug.Log("IAPManager - InitiatePurchase " + product.metadata.localizedTitle);
        controller.InitiatePurchase(product);
    }

    public IStoreController GetController() {
        return controller;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("IAPManager - ProcessPurchase: " + e);
        var msg = new InAppPurchaseMessage();
        msg.transactionId = e.purchasedProduct.transactionID;
        msg.productId = e.purchasedProduct.definition.id;
        if (e.purchasedProduct.appleOriginalTransactionID != null) {
            msg.appleTransactionId = e.purchasedProduct.appleOriginalTransactionID;
        }
        NetworkManager.Instance.SendMessage(msg);
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("IAPManager - OnPurchaseFailed: " + product.metadata.localizedTitle + " " + failureReason);
    }

    public void OnInitializeFailed(InitializationFailureReason error, string message)
    {
        Debug.LogError("IAPManager - initialization failed: " + error + " " + message);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription)
    {
        Debug.Log("IAPManager - OnPurchaseFailed: " + product.metadata.localizedTitle + " " + failureDescription);
    }
}
