using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;

internal class SignupRequest
{
	private string userName;

	private string password;

	private string phoneNumber;

	private Section server;

	private LoginDialog dispatcher;

	private Action<SignupRequest.SubmitResult, SignupRequest> callback;

	internal static SignupRequest Create()
	{
		return new SignupRequest();
	}

	private SignupRequest()
	{
	}

	internal string GetUserName()
	{
		return this.userName;
	}

	internal string GetPassword()
	{
		return this.password;
	}

	internal string GetPhoneNumber()
	{
		return this.phoneNumber;
	}

	internal SignupRequest WithUserName(string e)
	{
		this.userName = e;
		return this;
	}

	internal SignupRequest WithPassword(string e)
	{
		this.password = e;
		return this;
	}

	internal SignupRequest WithPhoneNumber(string e)
	{
		this.phoneNumber = e;
		return this;
	}

	internal SignupRequest WithServer(Section e)
	{
		this.server = e;
		return this;
	}

	internal SignupRequest WithDispatcher(LoginDialog e)
	{
		this.dispatcher = e;
		return this;
	}

	internal SignupRequest WithCallback(Action<SignupRequest.SubmitResult, SignupRequest> e)
	{
		this.callback = e;
		return this;
	}

	/// <summary>
	/// Dispatcher and server are required and throw. The three field checks run in order; only the
	/// first one that fails shows its message and returns false. True means only that the work was
	/// queued, never that sign-up succeeded.
	/// </summary>
	internal bool SendAsync()
	{
		if (this.dispatcher == null)
		{
			throw new ArgumentNullException(ResourceStringLoader.LookupString(47142));
		}
		if (this.server == null)
		{
			throw new ArgumentNullException(ResourceStringLoader.LookupString(47355));
		}
		if (!this.ValidateUserName())
		{
			return false;
		}
		if (!this.ValidatePassword())
		{
			return false;
		}
		if (!this.ValidatePhoneNumber())
		{
			return false;
		}
		ThreadPool.QueueUserWorkItem(new WaitCallback(this.Send), null);
		return true;
	}

	private void Send(object e)
	{
		Dictionary<string, string> dictionary = null;
		JObject jobject = null;
		SignupRequest.SubmitResult result = SignupRequest.SubmitResult.Unknown;
		try
		{
			new PageFetcher();
			dictionary = new Dictionary<string, string>
			{
				{
					ResourceStringLoader.LookupString(47289),
					HttpUtility.UrlEncode(this.userName)
				},
				{
					ResourceStringLoader.LookupString(47265),
					HttpUtility.UrlEncode(this.password)
				},
				{
					ResourceStringLoader.LookupString(47274),
					HttpUtility.UrlEncode(this.phoneNumber)
				}
			};
			jobject = RequestSigner.SendRequest(this.server.Name, ResourceStringLoader.LookupString(47952), dictionary);
			if (jobject == null)
			{
				// A null reply means there is nothing to map, so the outcome is Pending rather
				// than Failure.
				result = SignupRequest.SubmitResult.Pending;
			}
			else
			{
				// If the reply lacks this key, the indexer yields null and ToString throws. The
				// catch then logs the reply body and reports Failure.
				result = this.ParseResult(jobject[ResourceStringLoader.LookupString(47936)].ToString());
			}
		}
		catch (Exception ex)
		{
			if (jobject == null)
			{
				Logger.GetInstance().LogError(ResourceStringLoader.LookupString(47948));
			}
			else
			{
				Logger.GetInstance().LogError(string.Format(ResourceStringLoader.LookupString(47975), jobject.ToString()));
			}
			Logger.GetInstance().LogException(ex);
			result = SignupRequest.SubmitResult.Failure;
		}
		// Runs on the pool thread on every path, so the callback always arrives at least one
		// second after the request ends.
		Thread.Sleep(1000);
		this.RaiseCallback(result);
	}

	private SignupRequest.SubmitResult ParseResult(string e)
	{
		if (e == ResourceStringLoader.LookupString(47882))
		{
			return SignupRequest.SubmitResult.Success;
		}
		if (e == ResourceStringLoader.LookupString(47920))
		{
			return SignupRequest.SubmitResult.Duplicate;
		}
		if (e == ResourceStringLoader.LookupString(47914))
		{
			return SignupRequest.SubmitResult.Invalid;
		}
		if (e == ResourceStringLoader.LookupString(48065))
		{
			return SignupRequest.SubmitResult.NotFound;
		}
		if (e == ResourceStringLoader.LookupString(48078))
		{
			return SignupRequest.SubmitResult.Expired;
		}
		if (e == ResourceStringLoader.LookupString(48125))
		{
			return SignupRequest.SubmitResult.Locked;
		}
		// Any code not listed above, including a changed server reply, falls through to Unknown.
		return SignupRequest.SubmitResult.Unknown;
	}

	private void RaiseCallback(SignupRequest.SubmitResult e)
	{
		if (this.callback != null)
		{
			// Marshals onto the dialog's thread and blocks this pool thread until the callback
			// returns. With no callback set, the outcome is dropped.
			this.dispatcher.Invoke(new Action<SignupRequest.SubmitResult, SignupRequest>(this.callback.Invoke), new object[]
			{
				e,
				this
			});
		}
	}

	private bool ValidatePhoneNumber()
	{
		if (string.IsNullOrEmpty(this.phoneNumber))
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(48106), this.dispatcher);
			return false;
		}
		string text = this.phoneNumber;
		int num = 0;
		while (num < text.Length)
		{
			char c = text[num];
			// char.IsDigit also accepts non-ASCII decimal digits. "12-34" passes, "+1" fails.
			if (!char.IsDigit(c) && c != '-')
			{
				ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(48014), this.dispatcher);
				return false;
			}
			num++;
		}
		return true;
	}

	private bool ValidateUserName()
	{
		if (string.IsNullOrEmpty(this.userName))
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(47691), this.dispatcher);
			return false;
		}
		// Both bounds are inclusive and are passed into the message text.
		if (AppResources.Padding > this.userName.Length || AppResources.Margin < this.userName.Length)
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(47721), AppResources.Padding, AppResources.Margin), this.dispatcher);
			return false;
		}
		if (SignupRequest.HasNonHangul(this.userName))
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(47656), this.dispatcher);
			return false;
		}
		return true;
	}

	private bool ValidatePassword()
	{
		if (string.IsNullOrEmpty(this.password))
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(47866), this.dispatcher);
			return false;
		}
		if (AppResources.Padding > this.password.Length || AppResources.Margin < this.password.Length)
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(47774), AppResources.Padding, AppResources.Margin), this.dispatcher);
			return false;
		}
		if (SignupRequest.HasNonHangul(this.password))
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(48451), this.dispatcher);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Unicode Hangul Syllables (0xAC00–0xD7AF) and Hangul Compatibility Jamo (0x3130–0x318F).
	/// </summary>
	internal static bool IsHangulChar(char e)
	{
		if (e >= 44032 && e <= 55215)
		{
			return true;
		}
		return e >= 12592 && e <= 12687;
	}

	/// <summary>
	/// Returns true as soon as any character is Hangul, so a true result rejects the name or
	/// password.
	/// </summary>
	internal static bool HasNonHangul(string e)
	{
		for (int num = 0; num < e.Length; num++)
		{
			if (SignupRequest.IsHangulChar(e[num]))
			{
				return true;
			}
		}
		return false;
	}

	internal enum SubmitResult
	{
		Pending,
		Success,
		Duplicate,
		Invalid,
		NotFound,
		Expired,
		Locked,
		Failure,
		Unknown
	}
}
