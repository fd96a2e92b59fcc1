/*
 * Imports surveyed spot heights from a point file and draws each one in the current drawing as a
 * 3D point with a height label, a code label and a row number. The user first picks the file, then
 * a form supplies the column positions of X, Y, Z and an optional code. Layer colours and
 * linetypes for Spot_Text and Spot_Height are read from the "standard" table of tmpDS. All drawing
 * then happens under a document lock and one transaction, through CAD_Additions helpers, with a
 * progress meter. Rows that fail to parse or draw are skipped silently.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using CyroRio.Classes;
using CyroRio.Properties;
using Autodesk.AutoCAD.Colors;
using acc = Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using acdb = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using adsk = Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using System.Data;
using System.Threading;


using Microsoft.Office.Interop.Excel;
using System.IO.Compression;
using NetTopologySuite.Geometries;
using _Excel = Microsoft.Office.Interop.Excel;
using Autodesk.AutoCAD.ApplicationServices.Core;
using NetTopologySuite.Operation.Union;


namespace CyroRio
{
	public partial class MyCommands
	{
		/// <summary>
		/// Registers the AutoCAD command NCCIMPORTHEIGHTPOINTS; the whole import runs synchronously
		/// inside this method.
		/// </summary>
		[CommandMethod("NCCIMPORTHEIGHTPOINTS")]
		public void NCCIMPORTHEIGHTPOINTS()
		{
			// ACADPREFIX holds a semicolon-separated list of support folders, so only the first is
			// used. Its trailing backslash is trimmed so the later "\\" join gives a single
			// separator.
			string installFolder = Application.GetSystemVariable("ACADPREFIX").ToString().Split(';')[0];
			installFolder = installFolder.TrimEnd('\\');
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Delimited Text File (*.txt)|*.txt";
			DialogResult result = dlg.ShowDialog();
			// Cancelling either dialog returns before any layer, linetype or text style is
			// created.
			if (result != System.Windows.Forms.DialogResult.OK) return;


			// After OK, the form's xIndex, yIndex, zIndex and nameIndex are zero-based column
			// positions; nameIndex of -1 is handled below as "no code column".
			CyroRio.Forms.ImportHeightPoints form = new CyroRio.Forms.ImportHeightPoints();
			form.dataFileName = dlg.FileName;
			DialogResult result1 = form.ShowDialog();
			if (result1 != System.Windows.Forms.DialogResult.OK) return;
			
			CAD_Additions cadAdd = new CAD_Additions();

			// Assumes the filter matches at least one row; rows[0] throws if Spot_Text is missing
			// from the standard table.
			var rows = tmpDS.Tables["standard"].Select("Layer_DWG='" + "Spot_Text" + "'");
			string lineTypeName = rows[0]["style_dwg"].ToString();
			// The first token of style_dwg is the linetype name, loaded from TELBEVEX.lin in the
			// install folder and given to the layers.
			lineTypeName = lineTypeName.Split(';', ',', '\'', '.', '/', ' ')[0];
			ObjectId ltyID = cadAdd.LoadLineTypeFromFile(lineTypeName, installFolder + "\\" + "TELBEVEX.lin");
			// Color_DWG is the Spot_Text layer colour, while Spot_Code and Spot_Number get fixed
			// colour indexes 2 and 3.
			cadAdd.AddLayer("Spot_Text", Convert.ToInt16(rows[0]["Color_DWG"]), lineTypeName);
			cadAdd.AddLayer("Spot_Code", 2, lineTypeName);
			cadAdd.AddLayer("Spot_Number", 3, lineTypeName);

			rows = tmpDS.Tables["standard"].Select("Layer_DWG='" + "Spot_Height" + "'");
			lineTypeName = rows[0]["style_dwg"].ToString();
			lineTypeName = lineTypeName.Split(';', ',', '\'', '.', '/', ' ')[0];
			ltyID = cadAdd.LoadLineTypeFromFile(lineTypeName, installFolder + "\\" + "TELBEVEX.lin");
			cadAdd.AddLayer("Spot_Height", Convert.ToInt16(rows[0]["Color_DWG"]), lineTypeName);

		
			ObjectId spotTextStyleId = cadAdd.AddNewTextStyle("Telbevex_Spot_Text", "romans.shx");

			// Text and offsets scale with the map scale, for example a scale of 2000 gives 2, so
			// textSize becomes 3.
			double scaleFactor = Settings.Default.CurrentMapScale / 1000;
			string ext = Path.GetExtension(dlg.FileName).ToUpper();
			//Getting the decimal separator from CurrentThread.CurrentCulture
			//'.' or ','
			string decimalSep =
				Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToString();

			ProgressMeter progress = new ProgressMeter();
			// The document lock and the transaction stay open for the whole import and are
			// committed once at the end.
			using (caddoc.LockDocument())
			{
				using (Transaction docTrans = currDB.TransactionManager.StartTransaction())
				{
					// Branches on the filter index chosen in the open dialog: 1 reads text lines,
					// 2 reads the first worksheet of an Excel workbook.
					switch (dlg.FilterIndex)
					{
                        //Text file

                        case 1:
                            string[] lines = File.ReadAllLines(dlg.FileName);
                            progress.SetLimit(lines.Length);
                            progress.Start("در حال ترسیم نقاط ارتفاعی");

                            for (int i = 0; i < lines.Length; i++)
                            {
                                progress.MeterProgress();
                                try
                                {
                                    string line = lines[i];

                                    if (line == "") continue;

                                    // Commas, spaces and tabs all delimit, and empty entries are
                                    // dropped, so repeated blanks count as one separator and
                                    // column indexes refer to non-empty tokens.
                                    string[] fields = line.Split(new Char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                                   if (fields.Length < 3) continue;

                                    double x = Convert.ToDouble(fields[form.xIndex].Replace(".", decimalSep));
                                    double y = Convert.ToDouble(fields[form.yIndex].Replace(".", decimalSep));
                                    double z = Convert.ToDouble(fields[form.zIndex].Replace(".", decimalSep));

                                    double textSize = 1.5 * scaleFactor;
                                    // Formats |z| with six integer digits and two decimals, then
                                    // forces '.' so the split works. For example, z = 1234.567
                                    // gives "001234.57", split into "001234" and "57".
                                    string HeightString = string.Format("{0:000000.00}", Math.Abs(z)).Replace(decimalSep, ".");
                                    string[] heightFracture = HeightString.Split(new Char[] { '.', '/' }, StringSplitOptions.RemoveEmptyEntries);
                                    double offset = 2.142933 * textSize;
                                    // Keeps only integer digits 4–5, so 001234 becomes "34" and
                                    // the label reads "34.57".
                                    string intPart = heightFracture[0].Substring(4, 2);
                                    // Puts the label's bottom-left corner left of and slightly
                                    // below the point, in proportion to textSize. With textSize 3
                                    // this is about 6.43 left and 1.14 down.
                                    Point3d insertPoint = new Point3d(x - 2.14285714 * textSize, y - 0.38094953 * textSize, z);
                                    if (z < 0)
                                    {
                                        intPart = "-" + intPart;
                                        // A negative height gets a minus prefix and is shifted
                                        // further left by 1.856463154 × scaleFactor so it takes up
                                        // the extra width.
                                        insertPoint = new Point3d(x - 2.14285714 * textSize - (1.856463154 * scaleFactor), y - 0.38094953 * textSize, z);
                                    }
                                    string fracPart = heightFracture[1];

                                    HeightString = intPart + "." + fracPart;

                                    cadAdd.InsertText(HeightString, insertPoint, textSize, 0, "Spot_Text", 256, AttachmentPoint.BottomLeft, spotTextStyleId);
                                    cadAdd.Draw3DPoint(new Point3d(x, y, z), "Spot_Height", 256);

                                    //در صورتی که فایل یک ستون کد نداشته باشد
                                    if (form.nameIndex != -1)
                                    {
                                        // The code label sits one text height above the point.
                                        // Without a code column, insertPoint stays at the height
                                        // label's position.
                                        insertPoint = new Point3d(x, y + textSize, z);
                                        if (fields[form.nameIndex].Length != 0)
                                            cadAdd.InsertText(fields[form.nameIndex].Trim(), insertPoint,
                                                textSize / 3, 0, "Spot_Code", 256, AttachmentPoint.BottomCenter, spotTextStyleId);
                                        else
                                            cadAdd.InsertText(i.ToString(), insertPoint, textSize / 3, 0, "Spot_Code", 256,
                                                AttachmentPoint.BottomCenter, spotTextStyleId);
                                    }
                                    else
                                        cadAdd.InsertText(i.ToString(), insertPoint, textSize / 3, 0, "Spot_Code", 256,
                                            AttachmentPoint.BottomCenter, spotTextStyleId);

                                    // The row number shares insertPoint with the code label, but
                                    // its TopCenter attachment hangs it below where the code sits.
                                    cadAdd.InsertText(i.ToString(), insertPoint, textSize / 3, 0, "Spot_Number", 256,
                                        AttachmentPoint.TopCenter, spotTextStyleId);
                                }
                                catch
                                {
                                    // Any exception skips the rest of the row. If it happens after
                                    // the height text and point are drawn, those stay and only the
                                    // later labels are lost.
                                    continue;
                                }
                            }
                            progress.Stop();
                            break;

						//Excel file
						case 2:
							_Excel.Application excel =
								new _Excel.Application();
							// Excel interop starts an Excel instance, and Worksheets is 1-based,
							// so [1] is the first sheet.
							_Excel.Workbook workbook = excel.Workbooks.Open(dlg.FileName);
							//Get the first worksheet from the workbook
							_Excel.Worksheet worksheet = workbook.Worksheets[1];

                            progress.SetLimit(worksheet.UsedRange.Rows.Count);
                            progress.Start("در حال ترسیم نقاط ارتفاعی");

                            try
							{
								for (int i = 1; i <= worksheet.UsedRange.Rows.Count; i++)
								{
									try
									{
                                        progress.MeterProgress();
										// The form's indexes are zero-based, so +1 maps them to
										// Excel's 1-based columns.
										double x = Convert.ToDouble(worksheet.Cells[i, form.xIndex + 1].Value);
										double y = Convert.ToDouble(worksheet.Cells[i, form.yIndex + 1].Value);
										double z = Convert.ToDouble(worksheet.Cells[i, form.zIndex + 1].Value);

										double textSize = 1.5 * scaleFactor;
										string HeightString = string.Format("{0:000000.00}", Math.Abs(z)).Replace(decimalSep, ".");
										string[] heightFracture =
											HeightString.Split(new Char[] { '.', '/' }, StringSplitOptions.RemoveEmptyEntries);
										double offset = 2.142933 * textSize;
										string intPart = heightFracture[0].Substring(4, 2);

										if (z < 0)
										{
											// In this branch a negative height only gets the minus
											// prefix; the insertion point below is the same as for
											// positive values.
											offset = 3.38103 * textSize;
											intPart = "-" + intPart;
										}

										string fracPart = heightFracture[1];

										HeightString = intPart + "." + fracPart;
										Point3d insertPoint = new Point3d(x - 2.14285714 * textSize, y - 0.38094953 * textSize, z);
										cadAdd.InsertText(HeightString, insertPoint, textSize, 0,
											"Spot_Text", 256, AttachmentPoint.BottomLeft, spotTextStyleId);

										cadAdd.Draw3DPoint(new Point3d(x, y, z), "Spot_Height", 256);

										//در صورتی که فایل یک ستون کد نداشته باشد
										if (form.nameIndex != -1)
										{
											insertPoint = new Point3d(x, y + textSize, z);
											// An empty cell has a null Value, so ToString throws
											// and the row's code and number labels are skipped.
											if (worksheet.Cells[i, form.nameIndex + 1].Value.ToString().Length != 0)
												cadAdd.InsertText(
													worksheet.Cells[i, form.nameIndex + 1].Value.ToString()
														.Trim(), insertPoint, textSize / 3, 0,
													"Spot_Code", 256, AttachmentPoint.BottomCenter, spotTextStyleId);
											else
												cadAdd.InsertText(i.ToString(), insertPoint, textSize / 3, 0,
													"Spot_Code", 256, AttachmentPoint.BottomCenter, spotTextStyleId);
										}
										else
											cadAdd.InsertText(i.ToString(), insertPoint, textSize / 3, 0,
												"Spot_Code", 256, AttachmentPoint.BottomCenter, spotTextStyleId);


										cadAdd.InsertText(i.ToString(), insertPoint, textSize / 3, 0,
											"Spot_Number", 256, AttachmentPoint.TopCenter, spotTextStyleId);
									}
									catch
									{
										continue;
									}

								}

								// The workbook is closed and Excel quit on both the normal path
								// and the error path, so the interop instance is not left running.
								workbook.Close(Type.Missing, Type.Missing, Type.Missing);
								excel.Quit();
							}
							catch (System.Exception)
							{
								workbook.Close(Type.Missing, Type.Missing, Type.Missing);
								excel.Quit();
								// Returns without reaching Commit, leaving the transaction to be
								// disposed uncommitted.
								return;
							}

							break;
					}//end switch

					// Commits everything added in this transaction for either branch.
					docTrans.Commit();
				}
			}
		}

	}
}
