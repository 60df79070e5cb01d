/*
 * Drives the sign-up and login requests end to end against a local test server, pumping window
 * messages until each callback fires. The tests check the URL each request sends, how reply codes
 * map to results, which bad fields are refused with a message before anything is sent, and how
 * saved names are ordered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Returns null when SendAsync does not queue the request, because the callback then never
    /// runs; otherwise it pumps until the callback stores a result.
    /// </summary>
    private static SignupRequest.SubmitResult? SignUp(string host, string name, string password, string phone, DialogCloser closer, out bool queued)
    {
        using (var owner = new BusyForm())
        using (var dialog = new LoginDialog(owner))
        {
            // Reading Handle creates the window handle; WinForms cannot marshal calls onto a
            // control whose handle does not exist yet.
            IntPtr handle = dialog.Handle;
            SignupRequest.SubmitResult? result = null;
            queued = SignupRequest.Create().WithUserName(name).WithPassword(password).WithPhoneNumber(phone)
                .WithServer(new Section { Name = host, Id = 1 }).WithDispatcher(dialog)
                .WithCallback((r, request) => result = r).SendAsync();
            if (queued)
            {
                TestSupport.PumpUntil(() => result != null);
            }
            return result;
        }
    }

    /// <summary>
    /// Follows the same pattern as SignUp: a null result means Start refused to send.
    /// </summary>
    private static LoginRequest.LoginResult? LogIn(string host, string name, string password, out LoginRequest request)
    {
        using (var form = new LoginForm())
        {
            IntPtr handle = form.Handle;
            LoginRequest.LoginResult? result = null;
            request = LoginRequest.Create().WithUserName(name).WithPassword(password).WithServer(new Section { Name = host, Id = 3 })
                .WithSyncTarget(form).WithResultCallback((r, sent) => result = r);
            if (request.Start())
            {
                TestSupport.PumpUntil(() => result != null);
            }
            return result;
        }
    }

    [Fact]
    public void SignUpSendsTheEncodedFieldsAndMapsEachReplyCode()
    {
        // The server lambda captures reply, so changing it between calls changes what later
        // requests receive; null makes the server answer with an empty body.
        string reply = "47882";
        using (var server = new TestServer((path, body) => reply == null ? new byte[0] : TestServer.Json("{\"47936\":\"" + reply + "\"}")))
        using (var closer = new DialogCloser())
        {
            bool queued;
            Assert.Equal(SignupRequest.SubmitResult.Success, SignUp(server.Host, "alice", "pass word", "12-34", closer, out queued));
            // The space in the password arrives as '+', which is form-style query encoding; query
            // keys and reply codes are compared as opaque strings.
            Assert.Equal("/47952?47289=alice&47265=pass+word&47274=12-34", server.Requests[0]);

            var codes = new Dictionary<string, SignupRequest.SubmitResult>
            {
                { "47920", SignupRequest.SubmitResult.Duplicate }, { "47914", SignupRequest.SubmitResult.Invalid },
                { "48065", SignupRequest.SubmitResult.NotFound }, { "48078", SignupRequest.SubmitResult.Expired },
                { "48125", SignupRequest.SubmitResult.Locked }, { "99999", SignupRequest.SubmitResult.Unknown },
            };
            // Any code outside the known set, such as 99999, maps to Unknown.
            foreach (var code in codes)
            {
                reply = code.Key;
                Assert.Equal(code.Value, SignUp(server.Host, "alice", "password", "1234", closer, out queued));
            }
            // An empty body gives Pending rather than Failure, unlike the keyless reply in the
            // next test.
            reply = null;
            Assert.Equal(SignupRequest.SubmitResult.Pending, SignUp(server.Host, "alice", "password", "1234", closer, out queued));
            // No dialog is shown for any reply code.
            Assert.Empty(closer.Messages);
        }
    }

    [Fact]
    public void SignUpReportsFailureWhenTheServerCannotBeReachedOrTheReplyLacksItsKey()
    {
        using (var closer = new DialogCloser())
        {
            bool queued;
            // Port 1 on the loopback address is expected to refuse the connection, so sending
            // fails.
            Assert.Equal(SignupRequest.SubmitResult.Failure, SignUp("127.0.0.1:1", "alice", "password", "1234", closer, out queued));
            using (var server = new TestServer((path, body) => TestServer.Json("{}")))
            {
                // A well-formed reply that lacks the result key also counts as Failure.
                Assert.Equal(SignupRequest.SubmitResult.Failure, SignUp(server.Host, "alice", "password", "1234", closer, out queued));
            }
        }
    }

    [Fact]
    public void SignUpRefusesBadFieldsWithAMessageBeforeAnythingIsSent()
    {
        using (var server = new TestServer((path, body) => TestServer.Json("{\"47936\":\"47882\"}")))
        using (var closer = new DialogCloser())
        {
            // Each row holds a name, a password, a phone and the expected message. Names of 3 and
            // 13 characters share one message, while 'alice' is accepted. A phone with a letter or
            // a leading plus is refused, though '12-34' passes.
            var refused = new[]
            {
                new[] { "", "password", "1234", "47691" },
                new[] { "abc", "password", "1234", "47721 4 12" },
                new[] { "abcdefghijklm", "password", "1234", "47721 4 12" },
                new[] { "\uAC00bcd", "password", "1234", "47656" },
                new[] { "alice", "", "1234", "47866" },
                new[] { "alice", "pas", "1234", "47774 4 12" },
                new[] { "alice", "pass\u3131", "1234", "48451" },
                new[] { "alice", "password", "", "48106" },
                new[] { "alice", "password", "12a4", "48014" },
                new[] { "alice", "password", "+1234", "48014" },
            };
            foreach (string[] fields in refused)
            {
                bool queued;
                SignUp(server.Host, fields[0], fields[1], fields[2], closer, out queued);
                Assert.False(queued);
                Assert.Equal(fields[3], closer.Messages[closer.Messages.Count - 1]);
            }
            // One message per refused row shows that each refusal opens exactly one dialog, and
            // the empty request list shows that the checks run before sending.
            Assert.Equal(refused.Length, closer.Messages.Count);
            Assert.Empty(server.Requests);
        }
    }

    [Fact]
    public void LogInMapsTheStatusAndRemembersTheNameOnSuccess()
    {
        string status = "0";
        // Both the status and the token come from the JSON body; a null status makes the server
        // send an empty body.
        using (var server = new TestServer((path, body) => status == null ? new byte[0] : TestServer.Json("{\"48240\":\"" + status + "\",\"48351\":\"token-1\"}")))
        using (var closer = new DialogCloser())
        {
            LoginRequest request;
            Assert.Equal(LoginRequest.LoginResult.Succeeded, LogIn(server.Host, "bobby", "pass&word", out request));
            Assert.Equal("token-1", request.GetSessionToken());
            // The '&' in the password is sent as %26, so it cannot split the query into another
            // parameter.
            Assert.Equal("/48513?48528=bobby&48536=pass%26word", server.Requests[0]);
            Assert.Equal("bobby", DataStore.GetInstance().Data().GetPrimaryAt(0));

            var statuses = new Dictionary<string, LoginRequest.LoginResult>
            {
                { "48252", LoginRequest.LoginResult.Pending }, { "48226", LoginRequest.LoginResult.Invalid },
                { "48156", LoginRequest.LoginResult.Unverified }, { "48179", LoginRequest.LoginResult.Locked },
                { "48168", LoginRequest.LoginResult.Suspended }, { "48338", LoginRequest.LoginResult.Blocked },
            };
            foreach (var pair in statuses)
            {
                status = pair.Key;
                Assert.Equal(pair.Value, LogIn(server.Host, "carol", "password", out request));
            }
            // None of the non-success statuses replaced the saved name, so 'bobby' from the first
            // success stays in slot 0.
            Assert.Equal("bobby", DataStore.GetInstance().Data().GetPrimaryAt(0));
            status = null;
            // An empty body gives Idle, and an unreachable server gives Failed.
            Assert.Equal(LoginRequest.LoginResult.Idle, LogIn(server.Host, "carol", "password", out request));
            Assert.Equal(LoginRequest.LoginResult.Failed, LogIn("127.0.0.1:1", "carol", "password", out request));
            Assert.Empty(closer.Messages);
        }
    }

    [Fact]
    public void LogInRefusesBadFieldsWithAMessageBeforeAnythingIsSent()
    {
        using (var server = new TestServer((path, body) => TestServer.Json("{\"48240\":\"0\",\"48351\":\"t\"}")))
        using (var closer = new DialogCloser())
        {
            var refused = new[]
            {
                new[] { "", "password", "48330" }, new[] { "abc", "password", "48360 4 12" },
                new[] { "abcdefghijklm", "password", "48360 4 12" }, new[] { "ab\uD7A0c", "password", "48295" },
                new[] { "alice", "", "49017" }, new[] { "alice", "pas", "48925 4 12" },
                new[] { "alice", "passwordpassw", "48925 4 12" }, new[] { "alice", "pass\u318F", "49090" },
            };
            foreach (string[] fields in refused)
            {
                LoginRequest request;
                // A null result means Start returned false, so no callback ran; passwords of 3 and
                // 13 characters get the same message.
                Assert.Null(LogIn(server.Host, fields[0], fields[1], out request));
                Assert.Equal(fields[2], closer.Messages[closer.Messages.Count - 1]);
            }
            Assert.Empty(server.Requests);
        }
    }

    [Fact]
    public void SavedNamesAreNewestFirstWithoutRepeatsAndAtMostFive()
    {
        var store = new ListStore();
        foreach (string name in new[] { "one", "two", "three", "two", "four", "five", "six" })
        {
            store.SetUserName(name);
        }
        // Re-adding 'two' moves it to the front instead of repeating it, 'one' drops off when
        // 'six' would make a sixth name, and index 5, past the end, gives null.
        Assert.Equal(new[] { "six", "five", "four", "two", "three", null }, new[] { 0, 1, 2, 3, 4, 5 }.Select(store.GetPrimaryAt));
        store.RemovePrimary("four");
        // Removing a name closes the gap, shifting later names up by one.
        Assert.Equal(new[] { "six", "five", "two", "three", null }, new[] { 0, 1, 2, 3, 4 }.Select(store.GetPrimaryAt));
    }
}
