using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TriglavServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace SyvoNo.Triglav.Tests
{
    /// <summary>The server stand-in on a free port with its own data folder.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly string folder = Path.Combine(Path.GetTempPath(), "triglav-server-" + Guid.NewGuid().ToString("N"));
        public readonly GameServer server;

        public ServerFixture()
        {
            server = new GameServer(GameServer.FreePort(), folder);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
            Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", null);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Jobs 17 (backup), 18 (black list, clock) and 11 (receipt check) against the server and
    /// store stand-ins, and the rules they rest on.
    /// </summary>
    public class ServerTests : TestBase, IClassFixture<ServerFixture>
    {
        private const string email = "net@example.com", pass = "secret1";
        private readonly ServerFixture fixture;

        public ServerTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            pointAt(fixture.server.Port);
            new GameObject("Universe").AddComponent<Universe>();
        }

        public override void Dispose()
        {
            try
            {
                Assert.Empty(Engine.exceptions);
            }
            finally
            {
                base.Dispose();
            }
        }

        private static void pointAt(int port)
        {
            Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", "api.studio.example=127.0.0.1:" + port);
        }

        /// <summary>The server is down: the name maps to a port nobody listens on.</summary>
        private static void serverDown()
        {
            pointAt(GameServer.FreePort());
        }

        private static void run(IEnumerator routine)
        {
            bool done = false;
            Universe.GlobalStartCoroutine(wrap(routine, () => done = true));
            Assert.True(Engine.RunUntil(() => done, 20f));
        }

        private static IEnumerator wrap(IEnumerator routine, Action then)
        {
            yield return routine;
            then();
        }

        private static CharacterSaveData newCharacter(string name, long gold)
        {
            CharacterSummary summary = new CharacterSummary(name, Universe.PlayerClass.Sword, "floor00", 0, 0, 0, 0, 0, 0f);
            Gatekeeper.saveCharacterSummary(summary);
            CharacterSaveData data = new CharacterSaveData(Application.version, summary.id, name, Universe.PlayerClass.Sword);
            data.gold = gold;
            Gatekeeper.saveCharacterData(data);
            return data;
        }

        private static int upload(string mail, string password)
        {
            BackupResultData r = new BackupResultData { resultCode = 99 };
            run(Gatekeeper.uploadSavedDatas(mail, password, r));
            return r.resultCode;
        }

        private static int download(string mail, string password)
        {
            BackupResultData r = new BackupResultData { resultCode = 99 };
            run(Gatekeeper.downloadSavedDatas(mail, password, r));
            return r.resultCode;
        }

        private static int blackList(BlackPurchaseResultSet r)
        {
            r.statusCode = 99;
            run(Gatekeeper.getBlackPurchaseIDListByOnline(r));
            return r.statusCode;
        }

        private static DateTime saveServerTime(double hoursFromNow)
        {
            UserCommonStatus ucs = Gatekeeper.loadUserCommonStatus();
            ucs.lastServerTriglavTime = DateTime.Now.AddHours(hoursFromNow);
            Gatekeeper.saveUserCommonStatus(ucs);
            return ucs.lastServerTriglavTime;
        }

        private static void enterDebugCode(string code)
        {
            GameObject go = new GameObject("Debug");
            go.AddComponent<CanvasGroup>();
            DebugUIController debug = go.AddComponent<DebugUIController>();
            debug.codeInput = new GameObject("Code").AddComponent<InputField>();
            debug.onEndEnterCode(code);
        }

        // The server's refusals reach the caller as its codes, and a refused upload keeps the
        // local save.
        [Fact]
        public void RefusedBackupRequestsGiveTheServersCodes()
        {
            newCharacter("Net_Bob", 5);
            Assert.Equal(0, upload("codes@example.com", pass));
            newCharacter("Net_Bob", 6);

            Assert.Equal(-4, upload("codes@example.com", "other"));
            Assert.Equal(6L, Gatekeeper.loadCharacterSummary("Net_Bob").gold);
            Assert.Equal(-3, download("nobody@example.com", pass));
        }

        // A failed upload (server down) keeps the device's save, and the copy taken just before
        // sending is what "uploadrestore" brings back, once.
        [Fact]
        public void FailedUploadKeepsSaveAndDebugCodeRestoresTheCopy()
        {
            CharacterSaveData cleo = newCharacter("Net_Cleo", 10);
            serverDown();
            Assert.Equal(-13, upload(email, pass));
            Assert.Equal(10L, Gatekeeper.loadCharacterData(cleo.id).gold);

            Assert.True(Gatekeeper.removeCharacter("Net_Cleo"));
            newCharacter("Net_Dan", 3);
            enterDebugCode("uploadrestore");

            Assert.Equal(10L, Gatekeeper.loadCharacterData(cleo.id).gold);
            Assert.Null(Gatekeeper.loadCharacterSummary("Net_Dan"));
            Assert.False(Gatekeeper.uploadFaildRestoreFromBackup());
        }

        // Job 18: the server's list is decrypted and matched against recorded purchases.
        [Fact]
        public void BlackListFromServerMatchesRecordedPurchase()
        {
            // The format the client decrypts: a 40 character seed, then AES text under the common
            // key with the seed's middle 16 characters as IV.
            string seed = Mathfx.makeRandomText(20);
            string json = "[\"GPA.1111\",\"GPA.9999\"]";
            string file = Path.Combine(fixture.folder, GameServer.BlackListFileName);
            File.WriteAllText(file, seed + RijndaelDataConverter.EncryptAES256("COMMON_AES_KEY_PLACEHOLDER______", RijndaelDataConverter.makeIV(seed, 16), json));
            Gatekeeper.addPurchaseComplete(new IAP_Manager.PurchaseCompleteDataSet("GPA.1111", "com.syvono.triglav.character_slot"));
            BlackPurchaseResultSet list = new BlackPurchaseResultSet();
            int status = blackList(list);
            File.Delete(file);
            Assert.Equal(0, status);
            Assert.Equal(new[] { "GPA.1111", "GPA.9999" }, list.result);

            List<string> matched = new List<string>();
            Assert.True(Gatekeeper.getBlackTransactionIds(list.result.ToArray(), matched));
            Assert.Equal(new[] { "com.syvono.triglav.character_slot" }, matched);
        }

        // No list on the server and no server at all are told apart by the status code.
        [Fact]
        public void BlackListFailuresGiveTheirStatusCodes()
        {
            Assert.Equal(-10, blackList(new BlackPurchaseResultSet()));
            serverDown();
            Assert.Equal(-13, blackList(new BlackPurchaseResultSet()));
        }

        // Job 18: the first start takes the time from the server's Date header, keeps it as the
        // last server time, and the game day starts at 15:00.
        [Fact]
        public void GameClockIsSetFromServerDateAndTrusted()
        {
            run(Gatekeeper.createTriglavTime());

            Assert.True(Gatekeeper.checkTriglavTime());
            DateTime saved = Gatekeeper.loadUserCommonStatus().lastServerTriglavTime;
            Assert.InRange((DateTime.Now - saved).TotalSeconds, -2, 5);
            Assert.InRange((DateTime.Now.AddHours(-15) - Gatekeeper.getTriglavTime()).TotalSeconds, -2, 5);
            Assert.True(Gatekeeper.checkTriglavTime());

            // A full day since the last trusted time makes the clock untrusted again.
            typeof(Gatekeeper).GetField("lastTrueTriglavTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.Now.AddHours(-25));
            Gatekeeper.getTriglavTime();
            Assert.False(Gatekeeper.checkTriglavTime());
        }

        // A server time saved within the last day is trusted as it is, without asking.
        [Fact]
        public void GameClockSavedWithinADayIsTrustedWithoutAsking()
        {
            DateTime saved = saveServerTime(-2);
            run(Gatekeeper.createTriglavTime());
            Assert.True(Gatekeeper.checkTriglavTime());
            Assert.Equal(saved, Gatekeeper.loadUserCommonStatus().lastServerTriglavTime);
        }

        // Without the server: untrusted when no server time was ever saved, one day of grace
        // after it, untrusted when it is ahead of the device by more than a day.
        [Theory]
        [InlineData(null, false)]
        [InlineData(-30.0, true)]
        [InlineData(50.0, false)]
        public void GameClockTrustWithoutServerDependsOnSavedServerTime(double? savedHours, bool trusted)
        {
            if (savedHours.HasValue) saveServerTime(savedHours.Value);
            serverDown();
            run(Gatekeeper.createTriglavTime());
            Assert.Equal(trusted, Gatekeeper.checkTriglavTime());
        }

        // Job 11's receipt check: a receipt the store did not issue for this app (forged,
        // another app's, empty) is refused: nothing is granted or recorded, and the purchase is
        // left pending.
        [Fact]
        public void ReceiptsNotIssuedForThisAppAreRefusedAndGrantNothing()
        {
            IAP_Manager iap = new GameObject("IAP").AddComponent<IAP_Manager>();
            Product product = new Product { definition = new ProductDefinition { id = "com.syvono.triglav.character_slot" } };
            string[] receipts =
            {
                "{\"Store\":\"StandInStore\",\"TransactionID\":\"standin.0\",\"Payload\":\"0\"}",
                UnityEngine.Purchasing.Security.CrossPlatformValidator.issue(product, "com.other.app"),
                ""
            };
            foreach (string receipt in receipts)
            {
                product.receipt = receipt;
                Assert.Equal(PurchaseProcessingResult.Pending, iap.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            }
            Assert.Equal(1, Universe.getCharacterSlotCount());
            Assert.Empty(Gatekeeper.loadPurchaseCompleteList());
        }

        // Job 11: a paid resurrection that arrives while no resurrection screen is open grants
        // nothing, so it is neither recorded nor completed: the store keeps it to deliver again.
        [Fact]
        public void PaidPurchaseThatGrantsNothingIsLeftPending()
        {
            IAP_Manager iap = new GameObject("IAP").AddComponent<IAP_Manager>();
            Product product = new Product { definition = new ProductDefinition { id = "com.syvono.triglav.resurrection" }, transactionID = "standin.1" };
            product.receipt = UnityEngine.Purchasing.Security.CrossPlatformValidator.issue(product, Application.identifier);
            Assert.Equal(PurchaseProcessingResult.Pending, iap.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            Assert.Empty(Gatekeeper.loadPurchaseCompleteList());
        }
    }
}
