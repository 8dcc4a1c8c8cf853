/*
 * Portfolio field data types numbered from zero; AssociatedRelationship is the default value.
 */
using System;

namespace SautinSoft.Pdf.Portfolios
{
	public enum PdfPortfolioFieldDataType
	{
		AssociatedRelationship,
		CompressedSize,
		CreationDate,
		Date,
		Description,
		ModificationDate,
		Name,
		Number,
		Size,
		String,
		Unknown
	}
}
