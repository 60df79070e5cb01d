/*
 * Collects sign-up details through chained setters, checks them on the calling thread, then posts
 * them to a server on a thread-pool thread. SendAsync first requires a dispatcher and a server,
 * then validates user name, password and phone number in that order, showing an error through the
 * dispatcher and returning false at the first failure. Send URL-encodes the three values, sends
 * them via RequestSigner and maps the reply's status string to a SubmitResult. After a one-second
 * pause it hands that result and this request to the callback through the dispatcher, reading the
 * fields on the pool thread when it runs.
 */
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

	private Action<SubmitResult, SignupRequest> callback;

	/// <summary>
	/// Only way to get an instance, since the constructor is private; each With method returns the
	/// same object so calls can be chained.
	/// </summary>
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

	internal SignupRequest WithUserName(string value)
	{
		this.userName = value;
		return this;
	}

	internal SignupRequest WithPassword(string value)
	{
		this.password = value;
		return this;
	}

	internal SignupRequest WithPhoneNumber(string value)
	{
		this.phoneNumber = value;
		return this;
	}

	internal SignupRequest WithServer(Section value)
	{
		this.server = value;
		return this;
	}

	internal SignupRequest WithDispatcher(LoginDialog value)
	{
		this.dispatcher = value;
		return this;
	}

	internal SignupRequest WithCallback(Action<SubmitResult, SignupRequest> value)
	{
		this.callback = value;
		return this;
	}

	internal bool SendAsync()
	{
		// Checked before validation because validation failures are shown through the dispatcher.
		if (this.dispatcher == null)
		{
			throw new ArgumentNullException(ResourceStringLoader.LookupString(47142));
		}
		if (this.server == null)
		{
			throw new ArgumentNullException(ResourceStringLoader.LookupString(47355));
		}
		// Validation stops at the first failing field, so at most one error is shown per call;
		// false means nothing was queued.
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
		// True only means the work was queued; the outcome arrives later through the callback.
		ThreadPool.QueueUserWorkItem(new WaitCallback(this.Send), null);
		return true;
	}

	private void Send(object state)
	{
		Dictionary<string, string> parameters = null;
		JObject response = null;
		SubmitResult result = SubmitResult.Unknown;
		try
		{
			new PageFetcher();
			// Values are URL-encoded here before being handed to RequestSigner.
			parameters = new Dictionary<string, string>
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
			response = RequestSigner.SendRequest(this.server.Name, ResourceStringLoader.LookupString(47952), parameters);
			// A null reply is reported as Pending rather than Failure.
			if (response == null)
			{
				result = SubmitResult.Pending;
			}
			else
			{
				// If the reply lacks the status key, the indexer gives null and ToString throws,
				// so the catch turns it into Failure and logs the reply text.
				result = this.ParseResult(response[ResourceStringLoader.LookupString(47936)].ToString());
			}
		}
		catch (Exception exception)
		{
			// response is still null when the send itself threw, so only a generic message can be
			// logged.
			if (response == null)
			{
				Logger.GetInstance().LogError(ResourceStringLoader.LookupString(47948));
			}
			else
			{
				Logger.GetInstance().LogError(string.Format(ResourceStringLoader.LookupString(47975), response.ToString()));
			}
			Logger.GetInstance().LogException(exception);
			result = SubmitResult.Failure;
		}
		// Pauses the pool thread one second for every outcome, failures included, before raising
		// the callback.
		Thread.Sleep(1000);
		this.RaiseCallback(result);
	}

	/// <summary>
	/// Exact, case-sensitive match against six known strings; anything else, including an empty
	/// status, maps to Unknown.
	/// </summary>
	private SubmitResult ParseResult(string status)
	{
		if (status == ResourceStringLoader.LookupString(47882))
		{
			return SubmitResult.Success;
		}
		if (status == ResourceStringLoader.LookupString(47920))
		{
			return SubmitResult.Duplicate;
		}
		if (status == ResourceStringLoader.LookupString(47914))
		{
			return SubmitResult.Invalid;
		}
		if (status == ResourceStringLoader.LookupString(48065))
		{
			return SubmitResult.NotFound;
		}
		if (status == ResourceStringLoader.LookupString(48078))
		{
			return SubmitResult.Expired;
		}
		if (status == ResourceStringLoader.LookupString(48125))
		{
			return SubmitResult.Locked;
		}
		return SubmitResult.Unknown;
	}

	private void RaiseCallback(SubmitResult result)
	{
		// With no callback the result is dropped; otherwise the callback runs through
		// dispatcher.Invoke with the result and this request as its two arguments.
		if (this.callback != null)
		{
			this.dispatcher.Invoke(new Action<SubmitResult, SignupRequest>(this.callback.Invoke), new object[]
			{
				result,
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
		int num = 0;
		// Accepts only characters for which char.IsDigit is true, plus hyphens: 555-0100 passes,
		// +1 555 fails at the plus sign, and a string of only hyphens passes.
		while (num < this.phoneNumber.Length)
		{
			char c = this.phoneNumber[num];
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
		// Bounds are inclusive: a name exactly MinLength or MaxLength characters long passes.
		if (AppResources.MinLength > this.userName.Length || AppResources.MaxLength < this.userName.Length)
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(47721), AppResources.MinLength, AppResources.MaxLength), this.dispatcher);
			return false;
		}
		if (HasHangul(this.userName))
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
		// Uses the same MinLength and MaxLength bounds as the user name.
		if (AppResources.MinLength > this.password.Length || AppResources.MaxLength < this.password.Length)
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(47774), AppResources.MinLength, AppResources.MaxLength), this.dispatcher);
			return false;
		}
		if (HasHangul(this.password))
		{
			ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(48451), this.dispatcher);
			return false;
		}
		return true;
	}

	internal static bool IsHangulChar(char character)
	{
		// First range is the Unicode Hangul Syllables block, U+AC00 to U+D7AF; the second is the
		// Hangul Compatibility Jamo block, U+3130 to U+318F.
		if (character >= 44032 && character <= 55215)
		{
			return true;
		}
		return character >= 12592 && character <= 12687;
	}

	internal static bool HasHangul(string text)
	{
		// Returns at the first Hangul character; null text would throw, but both callers reject
		// null or empty strings first.
		for (int index = 0; index < text.Length; index++)
		{
			if (IsHangulChar(text[index]))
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
