/*
 * Converts between pitch classes 0 to 11, where 0 is C, and a step letter with a semitone
 * alteration. It also writes a step and alteration as text.
 */
using System;

public static class MusicUtils
{
	/// <summary>
	/// The semitone must already be in 0 to 11, or the method throws. Black keys are spelled with a
	/// sharp by default and with a flat when preferSharp is false, so 6 gives F with +1 or G with
	/// -1.
	/// </summary>
	public static void ConvertSemitoneToStepAndAlter(int semitone, out StepType step, out int alter,
		bool preferSharp = true)
	{
		switch (semitone)
		{
			case 0:
				step = StepType.C;
				alter = 0;
				break;
			case 1:
				if (preferSharp)
				{
					step = StepType.C;
					alter = 1;
				}
				else
				{
					step = StepType.D;
					alter = -1;
				}

				break;
			case 2:
				step = StepType.D;
				alter = 0;
				break;
			case 3:
				if (preferSharp)
				{
					step = StepType.D;
					alter = 1;
				}
				else
				{
					step = StepType.E;
					alter = -1;
				}

				break;
			case 4:
				step = StepType.E;
				alter = 0;
				break;
			case 5:
				step = StepType.F;
				alter = 0;
				break;
			case 6:
				if (preferSharp)
				{
					step = StepType.F;
					alter = 1;
				}
				else
				{
					step = StepType.G;
					alter = -1;
				}

				break;
			case 7:
				step = StepType.G;
				alter = 0;
				break;
			case 8:
				if (preferSharp)
				{
					step = StepType.G;
					alter = 1;
				}
				else
				{
					step = StepType.A;
					alter = -1;
				}

				break;
			case 9:
				step = StepType.A;
				alter = 0;
				break;
			case 10:
				if (preferSharp)
				{
					step = StepType.A;
					alter = 1;
				}
				else
				{
					step = StepType.B;
					alter = -1;
				}

				break;
			case 11:
				step = StepType.B;
				alter = 0;
				break;
			default:
				throw new Exception("Unknown " + semitone.GetType() + " " + semitone);
		}
	}

	public static int ConvertStepAndAlterToSemitone(StepType step, int alter)
	{
		int semitone;
		switch (step)
		{
			case StepType.C:
				semitone = 0;
				break;
			case StepType.D:
				semitone = 2;
				break;
			case StepType.E:
				semitone = 4;
				break;
			case StepType.F:
				semitone = 5;
				break;
			case StepType.G:
				semitone = 7;
				break;
			case StepType.A:
				semitone = 9;
				break;
			case StepType.B:
				semitone = 11;
				break;
			default:
				throw new Exception("Unknown " + step.GetType() + " " + step);
		}


		// Adding 12 before the modulo wraps one octave downward. For example, C with -1 becomes -1
		// + 12 = 11 (B), and B with +1 becomes 24 % 12 = 0 (C). The result stays in 0 to 11 only
		// while the step's semitone plus alter is at least -12.
		semitone += alter;
		return (semitone + 12) % 12;
	}

	public static string ConvertStepAndAlterToString(StepType step, int alter)
	{
		// Only alterations from -2 to 2 are accepted; any other value throws. B with -1 gives
		// "Bb".
		string alterStr = step.ToString();
		switch (alter)
		{
			case -2:
				alterStr += "bb";
				break;
			case -1:
				alterStr += "b";
				break;
			case 0:
				break;
			case 1:
				alterStr += "#";
				break;
			case 2:
				alterStr += "##";
				break;
			default:
				throw new Exception("Unknown " + step.GetType() + " " + step);
		}


		return alterStr;
	}
}
