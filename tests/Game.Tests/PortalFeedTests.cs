/*
 * Drives each portal feed class against the test server and waits for its callback. The feeds
 * covered are maintenance, guest account, login proposal and registration, account validation,
 * password reminder, and the store's item list. Wait<T> turns the callback style into a blocking
 * call: it passes a setter and steps EngineLoop for up to 20 s until the result is no longer null.
 * A host ending in ":1" points at a port with nothing listening, to cover the paths for an
 * unreachable portal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The portal's feeds, each through src's own feed class against the server stand-in.</summary>
[Collection("Server")]
public class PortalFeedTests
{
    private const string HOST = ServerFixture.PORTAL;
    private const int GAME_NUMBER = 3000;

    public PortalFeedTests()
    {
        ServerFixture.NewDevice();
    }

    /// <summary>
    /// T must be a class so that null can mean "no answer yet". A callback that answers with null,
    /// such as the item feed's failure branch, therefore fails the test with "no answer".
    /// </summary>
    private static T Wait<T>(Action<Action<T>> start) where T : class
    {
        T result = null;
        start(r => result = r);
        Assert.True(EngineLoop.Run(() => result != null, 20f), "no answer from the feed");
        return result;
    }

    [Fact]
    public void MaintenanceIsNoneThenInProgressAndAssumedWhenThePortalIsUnreachable()
    {
        MaintenanceInfo none = Wait<MaintenanceInfo>(cb => new MaintenanceFeed(HOST, GAME_NUMBER).RequestFeedDataAsync(cb));
        Assert.False(none.InProgress);

        // Maintenance is switched off again in finally, so a failing assert cannot leave it on for
        // the other tests.
        ServerFixture.SetMaintenance(true);
        try
        {
            MaintenanceInfo on = Wait<MaintenanceInfo>(cb => new MaintenanceFeed(HOST, GAME_NUMBER).RequestFeedDataAsync(cb));
            Assert.True(on.InProgress);
            Assert.True(on.End > TimeUtils.GetTimestampNow());
        }
        finally
        {
            ServerFixture.SetMaintenance(false);
        }

        // When the portal cannot be reached, maintenance is reported as in progress.
        MaintenanceInfo unreachable = Wait<MaintenanceInfo>(cb => new MaintenanceFeed(HOST + ":1", GAME_NUMBER).RequestFeedDataAsync(cb));
        Assert.True(unreachable.InProgress);
    }

    [Fact]
    public void NewGuestAccountGivesLoginAndPassword()
    {
        string guest = Wait<string>(cb => new NewGuestAccountFeed(HOST, GAME_NUMBER).RequestAsync(
            (login, password, hash) => cb(login + "/" + password), (stage, code, error) => cb("error " + error)));

        string[] parts = guest.Split('/');
        Assert.StartsWith("guest", parts[0]);
        Assert.False(string.IsNullOrEmpty(parts[1]));
    }

    [Fact]
    public void RegistrationIsAcceptedOnceForAnEmail()
    {
        // Eight hex characters of a new Guid give each run its own email, so an account left by an
        // earlier run cannot collide with it.
        string email = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        string login = Wait<string>(cb => new LoginProposalFeed(HOST, GAME_NUMBER).RequestAsync(l => cb(l), e => cb("error " + e), email));
        var data = new MobileAuthenticationViewsManager.RegisterData { Email = email, Pass = "secret1", RePass = "secret1", Login = login };

        Assert.Equal("ok " + login, Wait<string>(cb => new GDRegistrationFeed(HOST, GAME_NUMBER).RequestAsync(l => cb("ok " + l), e => cb("error " + e), data)));

        // Same email under a new login: the second registration must fail, because the email is
        // already taken.
        data.Login = login + "x";
        Assert.StartsWith("error", Wait<string>(cb => new GDRegistrationFeed(HOST, GAME_NUMBER).RequestAsync(l => cb("ok " + l), e => cb("error " + e), data)));

        // An unreachable portal: the check and the registration answer with an error.
        Assert.StartsWith("error", Wait<string>(cb => new NewAccountValidationFeed(HOST + ":1", GAME_NUMBER).RequestAsync(e => cb("ok " + e), e => cb("error " + e), email, "secret1")));
        Assert.StartsWith("error", Wait<string>(cb => new GDRegistrationFeed(HOST + ":1", GAME_NUMBER).RequestAsync(l => cb("ok " + l), e => cb("error " + e), data)));
    }

    [Fact]
    public void PasswordReminderIsSentForAKnownEmailOnly()
    {
        string email = "remind" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        // email.Substring(6, 8) skips the six letters of "remind" and takes the eight Guid
        // characters, so the login is unique as well.
        var data = new MobileAuthenticationViewsManager.RegisterData { Email = email, Pass = "secret1", RePass = "secret1", Login = "r" + email.Substring(6, 8) };
        // Both callbacks store their result, so the test goes on whether the registration succeeds
        // or fails; the reminder below needs the account to exist.
        Wait<string>(cb => new GDRegistrationFeed(HOST, GAME_NUMBER).RequestAsync(l => cb(l), e => cb(e), data));

        Assert.StartsWith("ok", Wait<string>(cb => new PasswordRemindFeed(HOST, GAME_NUMBER).RequestAsync(s => cb("ok " + s), (c, e) => cb("error " + c), email)));
        // Prefixing "nobody-" gives an email that was never registered.
        Assert.StartsWith("error", Wait<string>(cb => new PasswordRemindFeed(HOST, GAME_NUMBER).RequestAsync(s => cb("ok " + s), (c, e) => cb("error " + c), "nobody-" + email)));
        Assert.StartsWith("error", Wait<string>(cb => new PasswordRemindFeed(HOST + ":1", GAME_NUMBER).RequestAsync(s => cb("ok " + s), (c, e) => cb("error " + c), email)));
    }

    [Fact]
    public void ItemListIsParsedIntoItems()
    {
        // An empty answer is not enough: the list must hold at least one game-chips item with a
        // positive value and at least one gold item.
        List<IAPItem> items = Wait<List<IAPItem>>(cb => new IAPItemsFeed(HOST, GAME_NUMBER, 400385, 1, "en").RequestFeedDataAsync(cb, () => cb(null)));

        Assert.Contains(items, i => i.Type == IAPItem.ItemType.GAME_CHIPS && i.Value > 0);
        Assert.Contains(items, i => i.Type == IAPItem.ItemType.GOLD);
    }
}
