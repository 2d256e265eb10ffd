/*
 * Tests device storage and promises. Legacy PlayerPrefs data is moved into the data file, the file
 * does not hold the token or e-mails as plain text, and a long list of saved e-mails reads back.
 * Promise callbacks run in order and only the first Resolve counts.
 */
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace BackOfficeSDK.Tests;

public class StorageTests : SdkTest
{
	[Fact]
	public void Storage_IsEncrypted_MigratesPlayerPrefs_AndReadsLongDataBack()
	{
		Init();
		var guest = DorberoId.CurrentAccount;
		var dataDirectory = Path.Combine(DataPath, "dorbero");
		// With the data folder gone, only the PlayerPrefs copy remains to migrate; 40 saved
		// e-mails make the data long, over 1000 bytes.
		Directory.Delete(dataDirectory, true);
		var emails = Enumerable.Range(0, 40).Select(i => new { email = $"player{i}@example.com", tk = $"token{i}" }).ToList();
		PlayerPrefs.SetString("dorbero_id_current_account", JsonConvert.SerializeObject(new { id = guest.id, tk = guest.token, on = false }));
		PlayerPrefs.SetString("dorbero_id_saved_emails", JsonConvert.SerializeObject(emails));
		PlayerPrefs.Save();

		Restart();
		Init();
		Assert.Equal(guest.id, DorberoId.CurrentAccount.id);
		// Migration removes both PlayerPrefs keys.
		Assert.False(PlayerPrefs.HasKey("dorbero_id_current_account"));
		Assert.False(PlayerPrefs.HasKey("dorbero_id_saved_emails"));
		var bytes = File.ReadAllBytes(Path.Combine(dataDirectory, "dorberoid-test.data"));
		Assert.True(bytes.Length > 1000);
		var text = Encoding.UTF8.GetString(bytes);
		Assert.DoesNotContain(guest.token, text);
		Assert.DoesNotContain("player39@example.com", text);

		Restart();
		Init();
		Assert.Equal(guest.id, DorberoId.CurrentAccount.id);
		Show();
		Assert.True(Shows("ConnectedAccount"));
		Assert.Contains("player0@example.com", Texts());
		// A further restart reads the long file back: the first and the last of the 40 e-mails are
		// listed.
		Assert.Contains("player39@example.com", Texts());
	}

	[Fact]
	public void Promise_RunsCallbacksInOrder_LateOnesAtOnce_ResolvesOnce()
	{
		var calls = new List<string>();
		var promise = new Promise<int>();
		// Done returns the promise, so calls chain; callbacks run in registration order on the
		// first Resolve, the second Resolve is ignored, and a Done added later runs at once with
		// 1.
		promise.Done(value => calls.Add($"a{value}")).Done(() => calls.Add("b"));
		promise.Done(value => calls.Add($"c{value}"));
		Assert.Empty(calls);
		promise.Resolve(1);
		promise.Resolve(2);
		promise.Done(value => calls.Add($"d{value}"));
		Assert.Equal(new[] { "a1", "b", "c1", "d1" }, calls);

		// The non-generic promise follows the same rules without a value.
		var plain = new Promise();
		plain.Done(() => calls.Add("e"));
		plain.Resolve();
		plain.Resolve();
		plain.Done(() => calls.Add("f"));
		Assert.Equal(new[] { "a1", "b", "c1", "d1", "e", "f" }, calls);
	}
}
