/*
 * Drives an in-app pack purchase popup. The buy button, and the restore button on iPhone or in the
 * Windows editor, both block game input, show a waiting label and pass BuyCallback to the
 * Purchaser singleton. That callback is the single path back from both requests: it picks which
 * pull tab to raise and resets the label. Update keeps the price label in step with the store's
 * price string.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyPackPopup : MonoBehaviour
{
    [SerializeField] string packID;

    [SerializeField] Button buyButton;
    [SerializeField] Button restoreButton;
    Text buyButtonText;

    PullTab tab;
    [SerializeField] PullTab postBuyTab;

    [SerializeField] Text priceText;

    [SerializeField] PullTab errorTab;
    [SerializeField] PullTab nothingRestoredTab;

    void Start()
    {
        // BuyPack, RestorePurchases and BuyCallback all write to this cached label, so Start must
        // run before any of them.
        buyButtonText = buyButton.GetComponentInChildren<Text>();
        buyButtonText.text = Localizer.Singleton.GetString("BuyButton");

        buyButton.onClick.AddListener(BuyPack);

        // On other platforms the restore button's parent object is hidden, not just the button.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
            restoreButton.onClick.AddListener(RestorePurchases);
        else
            restoreButton.transform.parent.gameObject.SetActive(false);

        tab = GetComponentInChildren<PullTab>();
    }

    void BuyCallback(bool success, string message)
    {
        Debug.Log(message);
        if (success)
        {
            // Input is unblocked only on success; on failure the state set by the request stays as
            // it is and one of the error tabs is raised.
            GameManager.Singleton.SetInputBlocked(false);
            tab.SetUpState(true);
            postBuyTab.SetUpState(true);
        }
        else
        {
            // The exact message "NothingRestored" selects the nothing-restored tab; any other
            // failure message shows the generic error tab.
            if (message == "NothingRestored")
                nothingRestoredTab.SetUpState(true);
            else
                errorTab.SetUpState(true);
        }

        buyButtonText.text = Localizer.Singleton.GetString("BuyButton");
    }

    public void BuyPack()
    {
        buyButtonText.text = Localizer.Singleton.GetString("BuyButtonWaiting");
        GameManager.Singleton.SetInputBlocked(true);
        Purchaser.Singleton.BuyPack(0, BuyCallback);
    }

    public void RestorePurchases()
    {
        buyButtonText.text = Localizer.Singleton.GetString("BuyButtonWaiting");
        GameManager.Singleton.SetInputBlocked(true);
        Purchaser.Singleton.RestorePurchases(BuyCallback);
    }

    void Update()
    {
        // An empty price string means no price is known yet, so the label keeps its current text;
        // otherwise the label is rewritten only when the store string differs from it.
        if (Purchaser.Singleton.GetProductPriceString(packID) != string.Empty && priceText.text != Purchaser.Singleton.GetProductPriceString(packID))
            priceText.text = Purchaser.Singleton.GetProductPriceString(packID);
    }
}
