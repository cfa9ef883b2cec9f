/*
 * One serializable dialog entry: a localized text key, a mood from the enum, two flags and a
 * cinematic camera target.
 */
using UnityEngine;
using I2.Loc;
using Com.LuisPedroFonseca.ProCamera2D;

[System.Serializable]
public class DialogComponent
{
	public enum Mood
	{
		CALM,
		COOL,
		FRUSTRATED,
		ANGRY,
		SUPERANGRY,
		MASSIVEANGRY,
		HAPPY,
		HAPPY2,
		LAUGH,
		LAUGH2,
		LAUGH3
	}
	public LocalizedString textKey;
	public Mood mood;
	public bool sockmanComment;
	public bool hasSocksCount;
	public CinematicTarget cinematicTarget;
}
