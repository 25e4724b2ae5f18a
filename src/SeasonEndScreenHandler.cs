/*
 * Lists the clubs promoted and relegated at the end of a season, taken from the session's
 * NextSeasonResultMessage, with each club's division. If rewards are pending, OK shows a rewards
 * dialog first and the league table follows once it closes; otherwise OK goes straight to the
 * league table.
 */
using UnityEngine;
using TMPro;

public class SeasonEndScreenHandler : CricketMenu
{
        public DataTable PromotionsTable;
        public DataTable RelegationsTable;
        public TMP_Text Title;
        public RewardsDialog RewardsDialogPrefab;

        RewardsDialog rewardsDialog;

        public override void OnStart()
    {
        Session session = GetSession();

        if (session == null)
        {
            return;
        }

        Game game = session.Game;

        Title.text = game.CountryCode.GetName() + " Cricket League" + " - " + game.Year;

        PromotionsTable.Title = "Promotions";
        PromotionsTable.Clear();

        RelegationsTable.Title = "Relegations";
        RelegationsTable.Clear();

        NextSeasonResultMessage message = session.NextSeasonResultMessage;

        foreach (int id in message.promotedClubIds)
        {
            Club club = game.Clubs[id];

            PromotionsTable.AddRow();

            PromotionsTable.SetCell(0, club.Name);
            // The club's league is read at display time and shown one-based, so level 0 appears as
            // 1.
            PromotionsTable.SetIntegerCell(1, club.League.Level + 1);
        }

        foreach (int id in message.relegatedClubIds)
        {
            Club club = game.Clubs[id];

            RelegationsTable.AddRow();

            RelegationsTable.SetCell(0, club.Name);
            RelegationsTable.SetIntegerCell(1, club.League.Level + 1);
        }
    }

    public void OnOKButton()
    {
        if (GetSession().Rewards.Count > 0)
        {
            rewardsDialog = Instantiate<RewardsDialog>(RewardsDialogPrefab);

            rewardsDialog.gameObject.SetActive(true);
            rewardsDialog.transform.SetParent(transform, false);

            rewardsDialog.Build();
            // The switch to the league table waits for the dialog's close event instead of
            // happening here.
            rewardsDialog.OnClose.AddListener(OnRewardClose);
        }
        else
        {
            SwitchMenu("LeagueTableScreen");
        }
    }

    public void OnRewardClose()
    {
        SwitchMenu("LeagueTableScreen");
    }
}
