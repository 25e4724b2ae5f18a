/*
 * Collects a club and city name for a new game in the country chosen earlier and sends a
 * GameCreateMessage. On opening it also sends any pairing token held by the session, once, and
 * shows the selected country's name and flag. OnChange keeps the create button disabled until both
 * names pass ValidateName. The server's result either leaves for the next menu, reports a
 * duplicate name, or raises an exception message.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreateClubMenuHandler : CricketMenu
{
    public TMP_InputField ClubNameField;
    public TMP_InputField CityNameField;
    public Button CreateClubButton;
    public Button BackButton;
    public HidingMessage Message;
    public Texture2D[] FlagTextures;
    public TMP_Text CountryName;
    public RawImage CountryFlag;

    public override void OnStart()
    {
        AddNetworkListener(CricketMessage.GAME_CREATE_RESULT, HandleGameCreateResult);
        Message.Clear();
        CreateClubButton.interactable = false;
        var session = Main.Instance.GetSession();
        // The token is cleared right after being read, so reopening this menu does not send the
        // same PairMessage again.
        string token = session.GetPairToken();
        session.SetPairToken(null);
        if (token != null)
        {
            var m = new PairMessage();
            m.token = token;
            NetworkManager.Instance.SendMessage(m);
        }
        var countryCode = session.SelectedCountryCode;
        CountryName.text = countryCode.GetName();
        // The country id indexes FlagTextures directly, so the array needs an entry for every id
        // GetId can return.
        CountryFlag.texture = FlagTextures[countryCode.GetId()];
        // The label is widened by 28 units per character, so "India" (five characters) gets a
        // width of 140.
        CountryName.rectTransform.sizeDelta =
            new Vector2(28f * CountryName.text.Length, 0f);
    }

    public void OnCreateClubButton()
    {
        var session = GetSession();
        var m = new GameCreateMessage();

        m.name = ClubNameField.text;
        m.cityName = CityNameField.text;
        m.countryCode = session.SelectedCountryCode.GetCode();
        SendMessage(m);
    }

    public void OnBackButton()
    {
        BackButton.interactable = false;
        SwitchBack();
    }

    public void OnChange()
    {
        // Clearing first means each edit only ever shows the message from the check that fails
        // now.
        Message.Clear();
        string name = ClubNameField.text;
        string city = CityNameField.text;

        if (string.IsNullOrEmpty(name) &&
            string.IsNullOrEmpty(city))
        {
            CreateClubButton.interactable = false;
            return;
        }
        // This branch also shows a message.
        if (string.IsNullOrEmpty(name))
        {
            Message.SetText("Please complete both fields");
            CreateClubButton.interactable = false;
            return;
        }
        // A missing city blocks creation but shows no text, unlike a missing club name.
        if (string.IsNullOrEmpty(city))
        {
            CreateClubButton.interactable = false;
            return;
        }
        // The name is checked before the city, so only the first failing field's message is shown.
        if (!ValidateName(name, "name"))
        {
            CreateClubButton.interactable = false;
            return;
        }
        if (!ValidateName(city, "City name"))
        {
            CreateClubButton.interactable = false;
            return;
        }

        CreateClubButton.interactable = true;
    }

    private bool ValidateName(string value, string name)
    {
        // The length check comes first because the pattern also matches an empty string.
        if (value.Length < 3)
        {
            Message.SetText(name + " must be at least three letters");
            return false;
        }

        // Allows only ASCII letters, digits, spaces and the punctuation ' ! - , . : ; ( ) across
        // the whole value.
        if (!Regex.IsMatch(value, "^[0-9a-zA-Z '!\\-,.:;()]*$"))
        {
            Message.SetText(
                name + " can be letters, numbers and punctuation.");
            return false;
        }
        return true;
    }

    private void HandleGameCreateResult(byte type, object m)
    {
        var rm = (GameCreateResultMessage)m;
        if (rm.result == true)
        {
            ClubNameField.text = "";
            CityNameField.text = "";
            // Clubs created from the club list go back there; a first club goes straight to its
            // league table.
            if (GetPreviousMenu() == "ClubListMenu")
            {
                SwitchBack();
            }
            else
            {
                SwitchMenu("LeagueTableScreen");
            }
            return;
        }
        if (rm.reason == "name/duplicate")
        {
            Message.SetText("Sorry that club name already exists. Try another.");
            // Only a duplicate name lets the player edit and retry here. Any other failure leaves
            // through SetExceptionMessage.
            CreateClubButton.interactable = true;
            return;
        }
        SetExceptionMessage("Server request failed.");
    }
}
