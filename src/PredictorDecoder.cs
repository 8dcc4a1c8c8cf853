/*
 * Decodes one or three image components by rescaling each sample and then running a component
 * transform. The constructor allocates one int and one float output buffer per component and picks
 * a backend and codec by component count. It then wraps the codec in a single-component (yo) or
 * multi-component (uo) transform. Decode is the per-tile entry point: it fills the inherited
 * per-component arrays, clamps rescaled samples, runs the transform into the output buffers and
 * repoints data at the chosen component's buffer. Transform simply delegates to Decode.
 */
using System;
using System.Text;
#pragma warning disable 1591

// ReSharper disable All

internal sealed class PredictorDecoder : qv
{
	protected internal static readonly string NewLine;

	internal Uo codec;

	internal gv backend;

	private Vz[] intOutput;

	private Fz[] floatOutput;

	private object transform;

	private Uo activeCodec;

	static PredictorDecoder()
	{
		NewLine = Environment.NewLine;
	}

	/// <summary>
	/// InitializeOutputs must run before SelectCodec and the transform, because it sizes the
	/// buffers from d, which is also the count that chooses between yo and uo.
	/// </summary>
	protected internal PredictorDecoder(IMapper mapper, Av source)
		: base(mapper, source)
	{
		InitializeOutputs();
		activeCodec = SelectCodec(source);
		if (d == 1)
		{
			transform = new yo(activeCodec, m[0], e[0]);
		}
		else
		{
			transform = new uo(activeCodec, m, e);
		}
	}

	public static IMapper Create(IMapper mapper, Av source)
	{
		return new PredictorDecoder(mapper, source);
	}

	private void InitializeOutputs()
	{
		intOutput = new Vz[d];
		floatOutput = new Fz[d];
		for (int index = 0; index < d; index++)
		{
			intOutput[index] = new Vz();
			floatOutput[index] = new Fz();
		}
	}

	/// <summary>
	/// The backend's codec must report UoFgZ() of 0 for one component and 1 for three components,
	/// or an ArgumentException is thrown. Any other count is rejected outright.
	/// </summary>
	private Uo SelectCodec(Av source)
	{
		switch (d)
		{
		case 1:
		{
			backend = Qv.Z(source);
			codec = backend.gvFgZ();
			if (codec.UoFgZ() != 0)
			{
				throw new ArgumentException(StringLookup.Z(-1718099416));
			}
			break;
		}
		case 3:
		{
			backend = nv.Z(source);
			codec = backend.gvFgZ();
			if (codec.UoFgZ() != 1)
			{
				throw new ArgumentException(StringLookup.Z(-1718099416));
			}
			break;
		}
		default:
			throw new ArgumentException(string.Concat(StringLookup.Z(-1718099246), d.ToString(), StringLookup.Z(-1718099211)));
		}
		return codec;
	}

	public override Substitution Decode(Substitution data, int component)
	{
		try
		{
			// A count other than 1 or 3 is logged at level 2, and the data passes through
			// x.MapRange without rescaling.
			if (d != 1 && d != 3)
			{
				string message = string.Concat(StringLookup.Z(-1718099324), d.ToString(), StringLookup.Z(-1718097887));
				WM.ias().wMFgZ(2, message);
				return x.MapRange(data, component);
			}
			int dataType = data.GetDataType();
			for (int index = 0; index < d; index++)
			{
				// The shift comes from x.Map, the additive offset from e, and the upper clamp
				// bound from m, all taken per component.
				int shift = x.Map(index);
				int offset = e[index];
				int maxValue = m[index];
				switch (dataType)
				{
				case 3:
				{
					qv.Z((Substitution)y[index], data);
					qv.Z((Substitution)intOutput[index], data);
					qv.Z((Substitution)fvv[index], data);
					qv.Z(data);
					M[index] = (int[])((Substitution)y[index]).GetData();
					fvv[index] = (Vz)x.MapItem((Substitution)fvv[index], index);
					b[index] = fvv[index].VzFgZ();
					for (int row = 0; row < data.y; row++)
					{
						// Each row's source start is U plus row times b, and C samples are read
						// from it. The target row is placed in data by the same formula using
						// data's own fields.
						int sourceStart = fvv[index].U + row * fvv[index].b;
						int sourceEnd = sourceStart + fvv[index].C;
						int target = data.U + row * data.b;
						for (int source = sourceStart; source < sourceEnd; source++, target++)
						{
							// Example: a sample of 1000 with shift 2 and offset 128 gives 378,
							// which is clamped to an upper bound of 255. Negative results become
							// 0.
							int value = (b[index][source] >> shift) + offset;
							M[index][target] = ((value < 0) ? 0 : ((value > maxValue) ? maxValue : value));
						}
					}
					break;
				}
				case 4:
				{
					qv.Z((Substitution)U[index], data);
					qv.Z((Substitution)floatOutput[index], data);
					qv.Z((Substitution)C[index], data);
					qv.Z(data);
					t[index] = (float[])((Substitution)U[index]).GetData();
					C[index] = (Fz)x.MapItem((Substitution)C[index], index);
					D[index] = C[index].FzFgZ();
					for (int row = 0; row < data.y; row++)
					{
						int sourceStart = C[index].U + row * C[index].b;
						int sourceEnd = sourceStart + C[index].C;
						int target = data.U + row * data.b;
						for (int source = sourceStart; source < sourceEnd; source++, target++)
						{
							// The float path divides by 2 to the power of the shift instead of
							// shifting bits. For example, 10 with shift 1 and offset 0.5 gives 5.5
							// before clamping.
							float value = D[index][source] / (1 << shift) + offset;
							t[index][target] = ((value < 0f) ? 0f : ((value > maxValue) ? maxValue : value));
						}
					}
					break;
				}
				default:
					throw new ArgumentException(StringLookup.Z(-1718099269));
				}
			}
			// A single component transforms only the requested buffer, while three components are
			// transformed together because uo works on all arrays at once.
			switch (dataType)
			{
			case 3:
				if (d == 1)
				{
					((yo)transform).yoFgZ(y[component], intOutput[component]);
				}
				else
				{
					((uo)transform).uoFgZ(y, intOutput);
				}
				data.D = fvv[component].D;
				data.SetData(((Substitution)intOutput[component]).GetData());
				break;
			case 4:
				if (d == 1)
				{
					((yo)transform).yoFgZ(U[component], floatOutput[component]);
				}
				else
				{
					((uo)transform).uoFgZ(U, floatOutput);
				}
				data.D = C[component].D;
				data.SetData(((Substitution)floatOutput[component]).GetData());
				break;
			default:
				throw new ArgumentException(StringLookup.Z(-1718097961));
			}
			// The output buffer is packed, so the row offset is reset to 0 and the row step set to
			// the width C.
			data.U = 0;
			data.b = data.C;
		}
		catch (Zo ex)
		{
			WM.ias().wMFgZ(3, StringLookup.Z(-1718099617) + ex.Message);
			if (O.fMFgZ(StringLookup.Z(-1718099586)).Equals(StringLookup.Z(-1718198843)))
			{
				iV.Z(ex, Console.Error);
			}
			else
			{
				WM.ias().wMFgZ(3, StringLookup.Z(-1718099702));
			}
			return null;
		}
		catch (Co ex)
		{
			WM.ias().wMFgZ(3, StringLookup.Z(-1718099657) + ex.Message);
			if (O.fMFgZ(StringLookup.Z(-1718099586)).Equals(StringLookup.Z(-1718198843)))
			{
				iV.Z(ex, Console.Error);
			}
			else
			{
				WM.ias().wMFgZ(3, StringLookup.Z(-1718099702));
			}
			return null;
		}
		return data;
	}

	public override Substitution Transform(Substitution data, int component)
	{
		return Decode(data, component);
	}

	/// <summary>
	/// Backend and transform descriptions are each added on a new line and passed through Av.Z, and
	/// the whole is closed with ']'.
	/// </summary>
	public override string ToString()
	{
		StringBuilder result = new StringBuilder(StringLookup.Z(-1718099494));
		StringBuilder details = new StringBuilder();
		if (backend != null)
		{
			details.Append(NewLine).Append(Av.Z(StringLookup.Z(-1718094604), backend.ToString()));
		}
		if (transform != null)
		{
			details.Append(NewLine).Append(Av.Z(StringLookup.Z(-1718094604), transform.ToString()));
		}
		result.Append(Av.Z(StringLookup.Z(-1718094604), details));
		return result.Append(']').ToString();
	}
}
