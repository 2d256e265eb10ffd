/*
 * Tests remote configs fetched from the local server, which serves the per-test copy of
 * configs.json: merging of keys, a new A/B group held back until ApplyAb, caching for the next
 * start, and resets. EditConfigs rewrites that file between fetches by plain text replacement, so
 * each edit must match an exact substring of the file, and InitConfigs must run before Fetch so
 * responses are collected.
 */
using Xunit;

namespace BackOfficeSDK.Tests;

public class RemoteConfigsTests : SdkTest
{
	/// <summary>
	/// Every FetchCompleted response in arrival order; Fetch checks the last one.
	/// </summary>
	readonly List<ConfigResponse> _responses = new();
	// One instance for every fetch, as a game refetching with stored filters.
	readonly ConfigFilters _filters = new();

	void InitConfigs()
	{
		RemoteConfigs.Init("1.0.0");
		RemoteConfigs.FetchCompleted += _responses.Add;
	}

	ConfigResponse Fetch()
	{
		// The fetch completes asynchronously; Run pumps the engine until idle so FetchCompleted
		// has fired before the last response is read.
		RemoteConfigs.Fetch(_filters);
		Run();
		Assert.True(_responses.Last().success);
		return _responses.Last();
	}

	void EditConfigs(string from, string to) => File.WriteAllText(ConfigsPath, File.ReadAllText(ConfigsPath).Replace(from, to));

	[Fact]
	public void Fetch_MergesConfigs_HoldsNewAbGroupUntilApply_CachesForNextStart_Resets()
	{
		InitConfigs();
		// Before any fetch the runtime config reports Cached origin with no configs.
		Assert.Equal(ConfigOrigin.Cached, RemoteConfigs.GetRuntimeConfig().origin);
		Assert.Null(RemoteConfigs.GetRuntimeConfig().configs);

		var response = Fetch();
		var config = RemoteConfigs.GetRuntimeConfig();
		Assert.Equal(ConfigOrigin.Remote, config.origin);
		Assert.Equal(3ul, config.sync);
		Assert.Equal("Welcome back!", config.ParseConfig<string>("welcome_text"));
		Assert.Equal(5, config.ParseConfig<int>("max_lives"));
		// The new group arrives only in newAbConfig: max_lives stays 5 until ApplyAb turns on
		// group 1, which gives 3 and sets BackOffice.AbGroupId to 1.
		Assert.Null(config.ab);
		Assert.Equal(1, response.newAbConfig.GetGroupId());

		RemoteConfigs.ApplyAb();
		Assert.Equal(3, RemoteConfigs.GetRuntimeConfig().ParseConfig<int>("max_lives"));
		Assert.Equal(1, BackOffice.AbGroupId);

		// The restart keeps the device data, so the fetched configs, sync 3 and the applied group
		// come back from the cache.
		Restart();
		RemoteConfigs.Init("1.0.0");
		config = RemoteConfigs.GetRuntimeConfig();
		Assert.Equal(ConfigOrigin.Cached, config.origin);
		Assert.Equal(3ul, config.sync);
		Assert.Equal("Welcome back!", config.ParseConfig<string>("welcome_text"));
		Assert.Equal(1, config.ab.GetGroupId());

		RemoteConfigs.ResetAb();
		Assert.Null(RemoteConfigs.GetRuntimeConfig().ab);
		Assert.Equal(0, BackOffice.AbGroupId);
		// ResetAll also clears the cache: after the next restart sync is 0 and both configs and ab
		// are null.
		RemoteConfigs.ResetAll();
		Assert.Equal(ConfigOrigin.Default, RemoteConfigs.GetRuntimeConfig().origin);

		Restart();
		RemoteConfigs.Init("1.0.0");
		config = RemoteConfigs.GetRuntimeConfig();
		Assert.Equal(0ul, config.sync);
		Assert.Null(config.configs);
		Assert.Null(config.ab);
	}

	[Fact]
	public void Fetch_OverwritesChangedKeysKeepsOthers_KeepsCurrentAbGroup_ReplacesEndedTest()
	{
		InitConfigs();
		Fetch();
		RemoteConfigs.ApplyAb();

		// One replacement changes both the welcome text and sync, 1 to 4; untouched keys such as
		// daily_bonus stay, the response keeps the current group 1, and ParseConfigWithoutAb still
		// reads the base 5.
		EditConfigs("\"Welcome back!\", \"sync\": 1", "\"Hello!\", \"sync\": 4");
		var response = Fetch();
		var config = RemoteConfigs.GetRuntimeConfig();
		Assert.Equal("Hello!", config.ParseConfig<string>("welcome_text"));
		Assert.Equal(5, config.ParseConfigWithoutAb<int>("max_lives"));
		Assert.True(config.configs.ContainsKey("daily_bonus"));
		Assert.True(response.flags.IsKeep());
		Assert.Null(response.newAbConfig);
		Assert.Equal(1, config.ab.GetGroupId());

		// Changing both group ids (1 to 5, 2 to 6) ends the running test: the keep flag is off,
		// the current group is dropped, and group 6 is offered until applied.
		EditConfigs("\"gid\": 1", "\"gid\": 5");
		EditConfigs("\"gid\": 2", "\"gid\": 6");
		response = Fetch();
		Assert.False(response.flags.IsKeep());
		Assert.Null(RemoteConfigs.GetRuntimeConfig().ab);
		Assert.Equal(6, response.newAbConfig.GetGroupId());
		RemoteConfigs.ApplyAb();
		Assert.Equal(6, RemoteConfigs.GetRuntimeConfig().ab.GetGroupId());
	}
}
