/*
 * Tests the writing desk's e-card sending, the desk button's visibility and scene change, and the
 * notification center's news list and reward claims, asserting on UI objects, SaveData and the
 * PlayFabPlayer's stored data. Every test first calls Persistent so the event bus, popups and
 * loader exist, then signs in through one of the two SignIn overloads. Both overloads zero
 * SaveData.fentetiaCoins and run one frame so the login callbacks land before scene objects are
 * made. The e-card test also starts a CardServiceServer and takes a real access token from its
 * /oauth endpoint. Time moves only through RunFrame, RunFrames or RunUntil.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using CardService;
using Cottage.Data;
using Cottage.UI;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class DeskNewsTests : EngineTest
    {
        // A player logged into the PlayFab stand-in, coins not yet loaded.
        static PlayFabPlayer SignIn(string customId = "reader")
        {
            // Zeroed so a later coin assertion can only pass once the game has loaded this
            // player's balance, not a value left from an earlier test.
            SaveData.fentetiaCoins = 0;
            var player = LoggedIn(customId);
            // LoggedIn's callbacks arrive on the next frame, so this frame finishes the login
            // before the caller builds anything.
            EngineHost.RunFrame();
            return player;
        }

        // A member: the card-service token kept where the login keeps it, and the same player in PlayFab.
        static PlayFabPlayer SignIn(CardServiceServer cards, CardUser user)
        {
            // The user's email and password go as form fields, and the calls block on .Result so
            // the token is stored before the PlayFab login starts.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = user.Email, ["password"] = user.Password });
            var reply = new HttpClient().PostAsync(cards.BaseUrl + "/oauth", form).Result.Content.ReadAsStringAsync().Result;
            // The game reads its card-service token from JanusUser.authToken, so it is set here
            // rather than passed to the game.
            JanusUser.authToken = JsonDocument.Parse(reply).RootElement.GetProperty("access_token").GetString();
            return SignIn(user.CustomId);
        }

        static void Fill(Email email)
        {
            // The quotes in the sender name let the test check that they come out escaped in the
            // sender JSON of the sent card.
            email.senderNameInput.text = "Ann \"Nan\"";
            email.recipientNameInput.text = "Bob";
            email.recipientEmailInput.text = "bob@example.com";
        }

        [Fact]
        public void EcardIsRefusedWithoutAValidTokenThenSentWithOneAndRewarded()
        {
            Persistent();
            var cards = StartCardService();
            var ann = cards.AddUser("ann@example.com", "Secret123", "Ann", "Lee");
            // A 3x2 texture with one red pixel gives PNG bytes that can be matched exactly against
            // the uploaded image.
            var design = new Texture2D(3, 2);
            design.SetPixel(2, 1, Color.red);
            // The reward UI is switched off before the desk wakes, so seeing it active later
            // proves the send turned it on.
            var email = Make<Email>(e => { e.writingDeskManager.cardDesign = design; e.RewardsScript.RewardUI.SetActive(false); });
            SignIn(cards, ann).VirtualCurrency["CC"] = 740;
            var token = JanusUser.authToken;
            // The valid token is kept and swapped for one the card service rejects; it is put back
            // before the second send.
            JanusUser.authToken = "expired";
            Fill(email);
            email.sendEmailCombined();
            Assert.True(EngineHost.RunUntil(() => email.OKButton.activeSelf, 10));
            // The refused-token text breaks its line with a newline, while the empty-address text
            // uses a space, so each assertion pins one error path.
            Assert.Equal("We experienced some technical difficulties.\nPlease try again", email.output.text);
            // ClearValues must reset both the inputs and the modal state; nothing reached the
            // server, so no image, no outbox entry and no reward.
            email.ClearValues();
            Assert.True(email.InputFields.activeSelf && !email.ConfirmTextModal.activeSelf && !email.OKButton.activeSelf);
            Assert.Equal("", email.output.text + email.senderNameInput.text + email.recipientNameInput.text + email.recipientEmailInput.text);
            Assert.True(cards.Images.Count == 0 && ann.Outbox.Count == 0 && !email.RewardsScript.RewardUI.activeSelf);

            JanusUser.authToken = token;
            Fill(email);
            email.recipientEmailInput.text = "";
            email.sendEmailCombined();
            Assert.True(EngineHost.RunUntil(() => email.OKButton.activeSelf, 10));
            Assert.Equal("We experienced some technical difficulties. Please try again", email.output.text);
            Assert.True(ann.Outbox.Count == 0 && !email.RewardsScript.RewardUI.activeSelf); // no address: refused, not rewarded

            email.recipientEmailInput.text = "bob@example.com";
            email.sendEmailCombined();
            // The server balance of 740 plus the 25-coin reward gives 765 once the game reloads
            // coins.
            Assert.True(EngineHost.RunUntil(() => SaveData.fentetiaCoins == 740 + 25, 10)); // the title's writing-desk reward
            Assert.Empty(EngineHost.exceptions);
            Assert.Equal("25", email.RewardsScript.WDCurrencyUI.text);
            Assert.Equal("Your greeting has been sent!", email.output.text);
            Assert.True(email.OKButton.activeSelf && email.RewardsScript.RewardUI.activeSelf);
            var sent = ann.Outbox.Single();
            // Each recipient is a JSON object mapping a name to a mailto: address, inside a list;
            // the sender is one such object.
            Assert.Equal(("3511322", "[{\"Bob\": \"mailto:bob@example.com\"}]"), (sent["product_number"], sent["recipients"]));
            Assert.Equal("{\"Ann \\\"Nan\\\"\": \"mailto:ann@example.com\"}", sent["sender"]);
            // The personalization under key "1688" holds the uploaded image's URL, and its last
            // path segment is the key into the server's stored images.
            var image = JsonDocument.Parse(sent["personalizations"]).RootElement.GetProperty("1688").GetString();
            Assert.Equal(design.EncodeToPNG(), cards.Images[image.Split('/').Last()]);
        }

        WritingDeskButton DeskButton()
        {
            // Catalog and inventory are each fetched with a frame to answer, so the button sees
            // them when it wakes.
            LoaderManager.getItemCatalog();
            EngineHost.RunFrame();
            LoaderManager.getUserInventory();
            EngineHost.RunFrame();
            var button = Make<WritingDeskButton>(b => b.gameObject.AddComponent<Button>());
            EngineHost.RunFrame();
            return button;
        }

        [Fact]
        public void DeskButtonShowsOnlyForTheChairOrTheGardenAndOpensTheDesk()
        {
            Persistent();
            // Both the start scene and WritingDesk must be in the build list for the load and the
            // later switch to succeed.
            SceneManager.SetBuildScenes("Preload", "HomeInterior_Art", "WritingDesk");
            SceneManager.LoadScene("HomeInterior_Art");
            var player = SignIn();
            Assert.False(DeskButton().gameObject.activeSelf);
            // The chair alone makes the button show; the inventory is then cleared so the next
            // check rests on the garden key only.
            player.Inventory.Add(new ItemInstance { ItemId = "int_deskchair_1", ItemClass = "int_deskchair", CatalogVersion = "2.0.0" });
            Assert.True(DeskButton().gameObject.activeSelf);
            player.Inventory.Clear();

            // The garden key is put in this test's player through the PlayFab stand-in's own state.
            player.Inventory.Add(new ItemInstance { ItemId = "garden_entitlement_key", ItemClass = "entitlement", CatalogVersion = "2.0.0" });
            var button = DeskButton();
            Assert.True(button.gameObject.activeSelf);
            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "WritingDesk", 10));
            // Clicking stores the scene it left under WritingDeskPrevScene before switching.
            Assert.Equal("HomeInterior_Art", PlayerPrefs.GetString("WritingDeskPrevScene"));
            Assert.Empty(EngineHost.exceptions);
        }

        // The scene points the list content at the list's own child.
        static NotificationCenterModal OpenNotificationCenter() => Make<NotificationCenterModal>(m =>
        {
            var content = new GameObject("newsListContent").transform;
            content.SetParent(m.transform.Find("newsList"));
            // Set works through reflection, so this reaches the field even when it is private.
            Set(m, "newsListContent", content);
        });

        [Fact]
        public void NewsIsListedOpenedMarkedReadAndClosed()
        {
            Persistent();
            var player = SignIn();
            NotificationCenterDataManager.readNews = null; // marked read before any read-news fetch has answered
            NotificationCenterDataManager.AddIdToReadNews("news-1");
            EngineHost.RunFrame();
            // After one frame the id is saved as a JSON list under Read News in the player's data.
            Assert.Equal("{\"newsIDs\":[\"news-1\"]}", player.Data["Read News"]);
            var modal = OpenNotificationCenter();
            // Three frames let the news fetch answer and the list fill in.
            EngineHost.RunFrames(3);
            var content = modal.transform.Find("newsList").Find("newsListContent");
            var items = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).ToList();
            Assert.Equal(new[] { "The garden", "Spring", "Welcome" }, items.Select(i => i.Find("title").GetComponent<TMPro.TMP_Text>().text));
            Assert.Equal("New roofs in the store.", items[1].Find("shortDescription").GetComponent<TMPro.TMP_Text>().text);

            items[1].Find("viewButton").GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(2);
            var view = modal.transform.Find("newsView");
            Assert.True(view.gameObject.activeSelf && !modal.transform.Find("newsList").gameObject.activeSelf);
            Assert.Equal("Slate roofs are a quarter off this month.", view.Find("description").GetComponent<TMPro.TMP_Text>().text);
            // Opening the second item appends news-2 after news-1, so read ids accumulate in
            // order.
            Assert.Equal("{\"newsIDs\":[\"news-1\",\"news-2\"]}", player.Data["Read News"]);

            view.Find("backButton").GetComponent<Button>().onClick.Invoke();
            // Back swaps view and list within the same call, with no frame needed.
            Assert.True(!view.gameObject.activeSelf && modal.transform.Find("newsList").gameObject.activeSelf);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void OpeningNotificationsClaimsEachEcardReward()
        {
            Persistent();
            var player = SignIn();
            player.ReadOnlyData["Notifications"] = "[{\"rewardUuid\":\"r-1\",\"amount\":25},{\"rewardUuid\":\"r-2\",\"amount\":15}]";
            player.VirtualCurrency["CC"] = 620;
            var center = OpenNotificationCenter();
            // The two rewards of 25 and 15 added to 620 give 660 on the device, and the server's
            // list is emptied to "[]".
            Assert.True(EngineHost.RunUntil(() => SaveData.fentetiaCoins == 620 + 25 + 15, 5));
            Assert.Equal("[]", player.ReadOnlyData["Notifications"]);
            center.gameObject.SetActive(false);
            center.gameObject.SetActive(true); // opened again: nothing is left to claim
            EngineHost.RunFrames(3);
            // Device and server both staying at 660 shows the second opening claimed nothing
            // twice.
            Assert.Equal((660, 660), (SaveData.fentetiaCoins, player.VirtualCurrency["CC"]));
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
