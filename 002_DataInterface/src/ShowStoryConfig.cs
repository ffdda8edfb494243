/*
 * A serializable record for one story moment in a fight: its round, trigger, speaker resource,
 * face, actions, text and animation lists.
 */
using System;


[Serializable]
public class ShowStoryConfig
{
	public int fightRound;
	public string triggerConfig;
	public int resourceID;
	public string name;
	public string position;
	public FaceConfig face;
	public int inAction;
	public int outAction;
	public string content;
	public string[] config;//出场动画   冲锋动画
	public string[] modelConfig;//那个model会触发出场动画
}
