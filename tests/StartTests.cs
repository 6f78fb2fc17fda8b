using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void online_start_fetches_the_bundle_and_reaches_the_home_template()
	{
		Viewer.start();
		Assert.True(Viewer.in_scene("elsator_next_dialog"), Application.loadedLevelName);
		Viewer.press("on_network_on");
		Assert.True(Viewer.in_scene("elsator_home_list"), Application.loadedLevelName);
		Assert.Single(Viewer.received("/bundles/sample_bundle"));
	}
}
