using UnityEngine;
using Xunit;

public class TitleTests
{
	[Fact]
	public void TitleStartMarksTheStoredProfileSlot()
	{
		Host.NewSaveFolder();
		MNU_Title title = Host.StartTitle();
		SaveData save = GameSingleton.Instance.saveData;
		save.m_OptionsInfo.nSelectedProfile = 1;
		SaveLoad.Save(save);

		title = Host.StartTitle();

		Assert.Equal(1, GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile);
		Assert.True(title.m_profile1Btn.controlIsEnabled);
		Assert.False(title.m_profile2Btn.controlIsEnabled);
		Assert.True(title.m_profile3Btn.controlIsEnabled);
	}
}
