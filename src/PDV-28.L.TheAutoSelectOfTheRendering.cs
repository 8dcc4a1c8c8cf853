/*
 * Holds seven independent boolean flags and one callback taking an IElement and an hE, each read
 * and written through a plain get/set method pair with no checks. Because this is a struct, it is
 * copied on assignment, so calling a setter on a copy leaves the stored original unchanged.
 */
using System;

internal struct FlagSet
{
	private bool firstFlag;

	private bool secondFlag;

	private bool thirdFlag;

	private bool fourthFlag;

	private bool fifthFlag;

	private bool sixthFlag;

	private bool seventhFlag;

	/// <summary>
	/// Stays null until SetHandler is called, and GetHandler returns it as is.
	/// </summary>
	private Action<IElement, hE> handler;

	public bool GetFirstFlag()
	{
		return this.firstFlag;
	}

	public void SetFirstFlag(bool value)
	{
		this.firstFlag = value;
	}

	public bool GetSecondFlag()
	{
		return this.secondFlag;
	}

	public void SetSecondFlag(bool value)
	{
		this.secondFlag = value;
	}

	public bool GetThirdFlag()
	{
		return this.thirdFlag;
	}

	public void SetThirdFlag(bool value)
	{
		this.thirdFlag = value;
	}

	public bool GetFourthFlag()
	{
		return this.fourthFlag;
	}

	public void SetFourthFlag(bool value)
	{
		this.fourthFlag = value;
	}

	public bool GetFifthFlag()
	{
		return this.fifthFlag;
	}

	public void SetFifthFlag(bool value)
	{
		this.fifthFlag = value;
	}

	public bool GetSixthFlag()
	{
		return this.sixthFlag;
	}

	public void SetSixthFlag(bool value)
	{
		this.sixthFlag = value;
	}

	public bool GetSeventhFlag()
	{
		return this.seventhFlag;
	}

	public void SetSeventhFlag(bool value)
	{
		this.seventhFlag = value;
	}

	public Action<IElement, hE> GetHandler()
	{
		return this.handler;
	}

	public void SetHandler(Action<IElement, hE> value)
	{
		this.handler = value;
	}
}
