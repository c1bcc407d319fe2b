    /*
     * Reads a line-per-value text file of counts, series names, type codes and numeric data into
     * fixed-size instance arrays, passes them to a native forecasting routine, and then draws PNG
     * charts from what that routine returns. The calls depend on order. ReadASCFile fills
     * mvarDataprop and the input arrays. RunEngine copies them into the ret* buffers and receives
     * mvarModelp and the result arrays. makeMSGraph reads both the as-read mvar* values and the
     * ret* copies, so it gives meaningful images only after RunEngine, and it needs sArgs and
     * SYRINEXChartConfig set first. All state lives in instance fields, including the chart field
     * that the paint handler reads while images are saved.
     */
    using System;
    using System.IO;
    using System.Text;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Windows.Forms.DataVisualization.Charting;
    using System.Drawing.Drawing2D;
    using System.Xml;
    using log4net;

namespace SYRINEX.Tools
{
/// <summary>
/// One instance holds one input file at a time. The buffers are allocated once and reused, so a
/// later ReadASCFile overwrites only the prefix it reads and leaves any longer tail from an earlier
/// file in place.
/// </summary>
public class SYRINEXAsc
{
    
    /* Instruct the compiler that we will be accessing the Engine (Library) */
    [ DllImport("ffbatch.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi) ]
    public static extern void AUTOBOX(
        ref short icaller,
		System.Text.StringBuilder mvarSpath,
        short[] int_objective,
        short[] int_dataprop,
        byte[,] bDataname,
        short []mvarDataType,
        double[] mvarHistData,
        double[] mvarFutData,
        double[] mvarRetData,
        short[] mvarModelp,
        byte[,] bModel, 
        byte[,] bFinalEQ,
        double[] mvarForecast,
        double[] mvarFit, 
        double[] mvarResiduals,
        double[] mvarAdjusted,
        double[] mvarXinterv,
        double[] mvarStatistics,
        ref short mvarReturnc,
        ref short ilen);

    /// <summary>
    /// The logger is named after this class. ReadASCFile writes one Debug entry per value read, so
    /// a large file with debug logging enabled produces one log line for each number.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Holds the first three lines of the file, parsed as shorts. They are handed unchanged to the
    /// native call.
    /// </summary>
    private short[] mvarObjective = new short[3];
    /// <summary>
    /// Holds the eight header values. Index 0 is the series count and is capped at MAX_SERIES.
    /// Index 1 is passed as the Seasonality argument, and indexes 2 and 3 as the begin year and
    /// period of the labels. Index 4 is the number of observations per series. Index 5 is the
    /// number of future values for each series typed 1, 2 or 3. Index 6 is the number of retained
    /// values per series.
    /// </summary>
    private short[] mvarDataprop = new short[8];
    /// <summary>
    /// The native call receives this copy rather than mvarDataprop. mvarDataprop therefore keeps
    /// the values as read, while any value the call writes back appears here. makeMSGraph takes the
    /// series count and observation count from this copy and the label start from mvarDataprop.
    /// </summary>
    private short[] retDataprop = new short[8];
    /// <summary>
    /// Holds one type code per series, in file order. ReadASCFile counts how many are 1, 2 or 3 to
    /// know how many future-data blocks follow.
    /// </summary>
    private short[] mvarDataType = new short[MAX_SERIES];
    /// <summary>
    /// Holds counters that the native call fills and RunEngine zeroes before each run. makeMSGraph
    /// reads them as follows. Index 0 is the forecast point count, and index 3 is the length of the
    /// intervention list. Indexes 4, 5 and 6 gate the fitted, residual and cleansed series. Index 7
    /// must equal three times index 0 for bounds to be drawn.
    /// </summary>
    private short[] mvarModelp = new short[40];
    /// <summary>
    /// makeMSGraph reads this buffer as three consecutive blocks of mvarModelp[0] values: point
    /// forecasts, then lower bounds, then upper bounds. With 12 forecasts, these are indexes 0-11,
    /// 12-23 and 24-35.
    /// </summary>
    private double[] mvarForecast = new double[4500];
    /// <summary>
    /// makeMSGraph copies the first NoOfPoints entries of this buffer, and of the residual and
    /// adjusted buffers, and plots them against the actuals of the last series.
    /// </summary>
    private double[] mvarFit = new double[MAX_NOB];
    private double[] mvarResiduals = new double[MAX_NOB];
    private double[] mvarAdjusted = new double[MAX_NOB];
    /// <summary>
    /// WriteInterventionLabels reads this buffer in records of five values. The first value is a
    /// type from 1 to 5, and the second is a 1-based observation number within the plotted actuals.
    /// </summary>
    private double[] mvarXinterv = new double[745];
    /// <summary>
    /// RunEngine prints entry 0 as the R2 value and entry 4 as the total forecast count when the
    /// return code is 0.
    /// </summary>
    private double[] mvarStatistics = new double[40];
    /// <summary>
    /// Series are stored one block after another, each mvarDataprop[4] values long, so value j of
    /// series s sits at s * mvarDataprop[4] + j. The length equals MAX_SERIES * MAX_NOB, which is
    /// 150 * 10000 = 1,500,000.
    /// </summary>
    private double[] mvarHistData = new double[1500000];
    /// <summary>
    /// RunEngine copies the read history here before the native call. The actuals plotted by
    /// makeMSGraph come from this copy, taking the last block.
    /// </summary>
    private double[] retHistdata = new double[1500000];
    /// <summary>
    /// Holds the future values in the order they are read. ReadASCFile checks c * mvarDataprop[5]
    /// against this length before reading them.
    /// </summary>
    private double[] mvarFutData = new double[15496];
    private double[] retfutdata = new double[15496];
    /// <summary>
    /// Holds mvarDataprop[0] * mvarDataprop[6] retained values. The range check in ReadASCFile
    /// keeps that product within this length.
    /// </summary>
    private double[] mvarRetData = new double[7800];

    /// <summary>
    /// Together with MAX_NOB, this bounds the header check in ReadASCFile. 150 series of 10000
    /// observations exactly fill the history buffer.
    /// </summary>
    private const int MAX_SERIES = 150;
    private const int MAX_NOB = 10000;
    private const int MAX_NF = 1500;
    /// <summary>
    /// This is the fixed width of each row in bDataName. Longer names are cut to this many
    /// characters when read.
    /// </summary>
    private const int MAX_SERIESNAMELENGTH = 22;
    private const int MAX_NU = 52;

	/// <summary>
	/// This buffer is passed to the native call. RunEngine clears it and writes the current working
	/// directory before every call, so text set through Spath does not reach the call.
	/// </summary>
	private System.Text.StringBuilder mvarSpath = new System.Text.StringBuilder(255);
	private string[] mvarModel = new string[2250];
	private string[] mvarFinalEQ = new string[400];
	/// <summary>
	/// Holds series names as read, after trimming and cutting to 22 characters. The SeriesName
	/// property exposes this array, not the names decoded after the engine runs.
	/// </summary>
	private string[] mvarDataName = new string[250];
	/// <summary>
	/// RunEngine fills this array by decoding bDataName after the native call. makeMSGraph names
	/// the actuals series and looks it up by the last entry.
	/// </summary>
	private string[] retDataName = new string[250];

    private string[] m_CurFilePath = new string[255];
    private string[] mvarLabel = new string[MAX_NOB];
    /// <summary>
    /// Holds one line at a time while the names are being read.
    /// </summary>
    private string sTempSeriesName = "";
    

    /// <summary>
    /// ReadASCFile sets this to the directory of the executing assembly. chart_PostPaint loads the
    /// logo from there, so ReadASCFile must run before a chart is drawn for the logo path to point
    /// next to the assembly.
    /// </summary>
    private string sAppPath = "";
    /// <summary>
    /// Holds one zero-padded row of ASCII bytes per series, in the layout the native call expects.
    /// ReadASCFile clears it before filling, and RunEngine decodes it back into retDataName.
    /// </summary>
    private byte[,] bDataName = new byte[250,MAX_SERIESNAMELENGTH];
    /// <summary>
    /// These row buffers are handed to the native call and cleared by RunEngine before each run.
    /// Each row is a fixed-width byte line.
    /// </summary>
    private byte[,] bModel = new byte[2250,96];
    private byte[,] bFinalEQ = new byte[400,80];
    // var declarations for Engine I/O	
    private Chart chart;
    private string sLogoFile = "logo.gif";
    /// <summary>
    /// The native call fills this return code, and RunEngine copies it into Error.
    /// </summary>
    private short mvarReturnc;
    /// <summary>
    /// makeMSGraph reads sizes, fonts, colours and grid switches from this object without a null
    /// check, so it must be set before makeMSGraph runs.
    /// </summary>
    public ChartConfig SYRINEXChartConfig
    {
        get; set;
    }

    public bool MarginVisible
    {
        get; set;
    }

    /// <summary>
    /// Set by -NI. When true, WriteInterventionLabels returns before labelling any point.
    /// </summary>
    public bool NoInterventions
    {
        get; set;
    }
    /// <summary>
    /// Set by -NG. When true, makeMSGraph returns before building a chart, so no image file is
    /// written or deleted.
    /// </summary>
    public bool NoGraphs
    {
        get; set;
    }
    /// <summary>
    /// Set by -NL, and also forced to true by makeMSGraph when the bound count does not match the
    /// forecast count. Once forced, it stays true on this instance for later calls until sArgs is
    /// assigned again.
    /// </summary>
    public bool NoLimits
    {
        get; set;
    }

    /// <summary>
    /// Each Act* and graph flag picks one image in makeMSGraph when SelGraph is true. sArgs never
    /// sets or clears ActFitGraph or CleanseGraph, so those keep whatever was assigned directly.
    /// </summary>
    public bool ActCleanseGraph
    {
        get; set;
    }

    public bool ActGraph
    {
        get; set;
    }

    public bool ActFitGraph
    {
        get; set;
    }
    public bool ActFitForeGraph
    {
        get; set;
    }
    public bool ActForeGraph
    {
        get; set;
    }
    public bool ActResGraph
    {
        get; set;
    }
    public bool CleanseGraph
    {
        get; set;
    }
    public bool FitForeGraph
    {
        get; set;
    }
    public bool ForeGraph
    {
        get; set;
    }
    public bool ResGraph
    {
        get; set;
    }
    /// <summary>
    /// Set by any image switch in sArgs. While it is false, makeMSGraph draws every image it has
    /// data for. While it is true, makeMSGraph draws only the images whose flags are set.
    /// </summary>
    public bool SelGraph
    {
        get; set;
    }
	/// <summary>
	/// ReadASCFile sets this to the path it was given, and makeMSGraph prints it in the footer
	/// title of every image.
	/// </summary>
	public string FileName
	{
		get; set;
	}

	public string OutputSeriesName
	{
		get; set;
	}

    /// <summary>
    /// The setter clears the switch flags and then applies each argument, matched after
    /// upper-casing. Unknown arguments are ignored. For example, {"-nl", "-AF"} sets NoLimits,
    /// ActForeGraph and SelGraph. That selection produces only the ActFore image, because the
    /// ActFitForeNL image needs SelGraph false. A null array or a null entry throws
    /// NullReferenceException.
    /// </summary>
    public string[] sArgs 
    { 
		set 
		{
            // The flags are cleared first, so each assignment replaces the previous selection
            // instead of adding to it.
            SelGraph = false;	
			NoInterventions = false;
			NoLimits = false;
			NoGraphs = false;
			ForeGraph = false;
			ActGraph = false;
			ActCleanseGraph = false;
			ActForeGraph=false;
            FitForeGraph=false;
			ActFitForeGraph=false;
			ResGraph = false;	
			ActResGraph = false;

			for (int i = 0; i < value.Length; i++)
			{
				switch(value[i].ToUpper())
				{
                
					case "-NI": 
						NoInterventions = true;
						break;

					case "-NL":
						NoLimits = true;
						break;

					case "-NG":
						NoGraphs = true;
						break;

					case "-F":
						ForeGraph = true;
						// An image switch both picks its image and turns on SelGraph, which
						// suppresses every image that was not picked.
						SelGraph = true;	
						break;
					case "-A":
						ActGraph = true;
						SelGraph = true;
						break;

					case "-AC":
						ActCleanseGraph = true;
						SelGraph = true;
						break;

					case "-AF":
						ActForeGraph = true;
						SelGraph = true;
						break;

					case "-FF":
						FitForeGraph = true;
						SelGraph = true;
						break;

					case "-AFF":
						ActFitForeGraph = true;
						SelGraph = true;
						break;

					case "-R":
						ResGraph = true;
						SelGraph = true;
						break;

					// -R and -AR both enable the ActRes image in makeMSGraph, while only -R
					// enables the Res image.
					case "-AR":
						ActResGraph = true;
						SelGraph = true;
						break;

				}

			}
		} 
    }

	/// <summary>
	/// Holds the native return code from the last RunEngine. RunEngine treats 0 as success when
	/// choosing what to print.
	/// </summary>
	public short Error
	{ 
        get; set;
    }

	/// <summary>
	/// Returns the live array, so changes a caller makes to it reach the next native call.
	/// </summary>
	public short[] Objective
	{
		get
		{
			return mvarObjective;
		}
	}

	/// <summary>
	/// The setter replaces the array reference. RunEngine copies eight entries from it, so a
	/// replacement needs at least eight elements.
	/// </summary>
	public short[] Dataprop
	{
		get
		{
			return mvarDataprop;
		}
		set
		{
            mvarDataprop = value;
		}
	}

	public string[] SeriesName
	{
		get
		{
			return mvarDataName;
		}
		set
		{
			mvarDataName=value;
		}
	}

	public short[] Datatype
	{
		get
		{
			return mvarDataType;
		}
	}

	/// <summary>
	/// The range check in ReadASCFile and the copy in RunEngine both use this array's length. A
	/// shorter replacement therefore lowers how many history values a file may hold.
	/// </summary>
	public double[] Histdata
	{
		get
		{
			return mvarHistData;
		}
		set
		{
			mvarHistData = value;
		}
	}

	/// <summary>
	/// ReadASCFile checks the future value count against the length of whatever array is assigned
	/// here.
	/// </summary>
	public double[] Futdata
	{
		get
		{
			return mvarFutData ;
		}
		set
		{
			mvarFutData  = value;
		}
	}

	public double[] Retdata
	{
		get
		{
			return mvarRetData ;
		}
		set
		{
			mvarRetData  = value;
		}
	}

	/// <summary>
	/// RunEngine clears this array at the start of every run, so text placed here before RunEngine
	/// does not survive it.
	/// </summary>
	public string[] Model
	{
		get
		{
			return mvarModel;
		}
		set
		{
			mvarModel = value;
		}
	}

    /// <summary>
    /// The file is read in a fixed order: 3 objective lines, 8 property lines, N names, N type
    /// lines, N*obs history values, c*fut future values and N*ret retained values. N, obs, fut and
    /// ret come from the property lines, and c is the count of types 1 to 3. With N=2, obs=3,
    /// fut=4, one qualifying type and ret=0, the file needs 3+8+2+2+6+4+0 = 25 lines. Anything
    /// after the last block is ignored. On false, arrays keep whatever was read before the failure.
    /// </summary>
    public bool ReadASCFile(string filepath)
    {
        // Counts the lines consumed, for the summary message at the end. The three objective lines
        // are added in one step after their loop.
        long nlines = 0;
        string curline = "";

        // CodeBase is a file URI, so it is turned into a local path before the directory is taken.
        sAppPath = Path.GetDirectoryName(new System.Uri(
           System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        
        FileName = filepath;
        
        log.Debug("Enter ASC.ReadASFFile.");
        log.Debug("Filename to read: " + filepath);

        // A missing file skips all reading and returns false from the else branch.
        if (File.Exists(filepath)) 
        {
            StreamReader asc = null;
            try
            {
                    

                // The reader is closed in the finally block on every exit from the try, including
                // the early returns inside the loops.
                asc = new StreamReader(filepath);

                // read objectives no 
                for (int i = 0; i < 3; i++)
                {

                    try
                    {
                        // ReadLine returns null once the file runs out, and calling Replace on
                        // null throws. The catch below turns a file that is too short into a false
                        // result. Removing spaces means a line such as "1 2" parses as 12.
                        curline = asc.ReadLine().Replace(" ", "");
                        // Int16.Parse throws for text that is not a whole number or lies outside
                        // -32768..32767. That makes a malformed header line fail the whole read.
                        mvarObjective[i] = CheckValueInt(curline);
                        log.Debug("Objective " + i + ": " + mvarObjective[i]);
                    
                    } 
                    catch (Exception e)
                    {
                        Console.WriteLine("\nError Reading Objectives, ASC file may not be formed correctly.\n\n ");
                        log.Info("Error Reading Objectives, Error information follows.", e);

                        return false;
                    }

                }

                // read dataprop
                nlines += 3;

                // Each of the eight property lines must parse as a short. The range check below
                // relies on all eight being read.
                for (int i = 0; i < 8; i++)
                {

                    try
                    {
                        curline = asc.ReadLine().Replace(" ", "");
                        mvarDataprop[i] = CheckValueInt(curline);
                        log.Debug("Dataprop " + i + ": " + mvarDataprop[i]);
                   
                        nlines++;

                    } 
                    catch (Exception e2)
                    {
                        Console.WriteLine("\nError Reading Properties, ASC file may not be formed correctly.\n\n ");
                        log.Info("Error Reading Properties, Error information follows.", e2);
                        return false;
                    }

                }

                // This rejects counts that would run the history, retained-copy or retained loops
                // past their buffers. The products are computed in int, so even 32767 * 32767
                // cannot overflow. For example, 150 series of 10000 observations make exactly
                // 1,500,000 and pass, while 151 series fail. The future count also depends on the
                // type lines, so it is checked after they are read.
                if (mvarDataprop[0] < 0 || mvarDataprop[0] > MAX_SERIES ||
                    mvarDataprop[4] < 0 || mvarDataprop[4] > MAX_NOB ||
                    mvarDataprop[5] < 0 || mvarDataprop[6] < 0 ||
                    (mvarDataprop[0] * mvarDataprop[4]) > Math.Min(mvarHistData.Length, retHistdata.Length) ||
                    (mvarDataprop[0] * mvarDataprop[6]) > mvarRetData.Length)
                {
                    Console.WriteLine("\nError Reading Properties, ASC file may not be formed correctly.\n\n ");
                    log.Info("Error Reading Properties, series or observation counts are out of range.");
                    return false;
                }

                // setName writes only as many bytes as the name has. Clearing first ensures that
                // each row ends in zeros and holds nothing left from an earlier file.
                Array.Clear(bDataName, 0, bDataName.Length);

                // read seriesnames
                for (int i = 0; i < mvarDataprop[0]; i++)
                {

                    try
                    {
                        // Only trailing whitespace is removed. Leading and inner spaces stay in
                        // names, unlike numeric lines, which have every space stripped.
                        sTempSeriesName = asc.ReadLine().TrimEnd();

                        // A 25-character name keeps its first 22 characters, so it fits the
                        // 22-byte row written by setName.
                        if (sTempSeriesName.Length > MAX_SERIESNAMELENGTH)
                        {
                            mvarDataName[i] = sTempSeriesName.Substring(0,MAX_SERIESNAMELENGTH);
                            log.Debug("DataName " + i + ": " + mvarDataName[i]);
                        } 
                        else 
                        {
                            mvarDataName[i] = sTempSeriesName;
                            log.Debug("DataName " + i + ": " + mvarDataName[i]);
                        }
                        setName(bDataName, i, mvarDataName[i]);
                        nlines++;

                    } 
                    catch (Exception e)
                    {
                        Console.WriteLine("\nError Reading Series Names, ASC file may not be formed correctly.\n\n ");
                        log.Info("Error Reading Series Names, Error information follows.", e);
                        return false;
                    }

                }

                // read datatypes
                int c = 0;
                // One type line is read per series, in the same order as the names.
                for (int i = 0; i < mvarDataprop[0]; i++)
                {

                    try
                    {
                        curline = asc.ReadLine().Replace(" ", "");
                        mvarDataType[i] = CheckValueInt(curline);
                        log.Debug("DataType " + i + ": " + mvarDataType[i]);
                    
                        nlines++;

                        // Only types 1, 2 and 3 add to c. With types {1, 0, 3} and mvarDataprop[5]
                        // = 12, 24 future lines must follow the history.
                        if (mvarDataType[i] == 1 || mvarDataType[i] == 2 || mvarDataType[i] == 3)
                        { 
                            c++;
                        }

                    } 
                    catch (Exception e)
                    {
                        Console.WriteLine("\nError Reading Series Types, ASC file may not be formed correctly.\n\n ");
                        log.Info("Error Reading Series Types, Error information follows.", e);
                        return false;
                    }

                }


                // read HISTORICAL Data
                for (int i = 0; i < (mvarDataprop[0] * mvarDataprop[4]); i++)
                {

                    try
                    {
                        // CheckValueDbl turns a blank or unparsable value into 0 instead of
                        // failing. Only a missing line ends the read here, whereas a bad header
                        // value does fail it.
                        curline = asc.ReadLine().Replace(" ", "");
                        mvarHistData[i] = CheckValueDbl(curline);
                        log.Debug("HistData [" + i + "]: " + mvarHistData[i]);
                        
                        nlines++;

                    } 
                    catch (Exception e)
                    {
                        Console.WriteLine("\nError Reading Historical Data, ASC file may not be formed correctly.\n\n ");
                        log.Info("Error Reading Series Types, Error information follows.", e);
                        return false;
                    }


                }

                // read FUTURE Data
                if ((c * mvarDataprop[5]) > mvarFutData.Length)
                {
                    Console.WriteLine("\nError Reading Future Data, ASC file may not be formed correctly.\n\n ");
                    log.Info("Error Reading Future Data, future data count is out of range.");
                    return false;
                }

                // When no series has type 1, 2 or 3, no future lines are expected. The retained
                // block then starts right after the history.
                if (c > 0) 
                {
                    for (int i = 0; i < (c * mvarDataprop[5]); i++)
                    {

                        try
                        {
                            curline = asc.ReadLine().Replace(" ", "");
                            mvarFutData[i] = CheckValueDbl(curline);
                            log.Debug("FutureData [" + i + "]: " + mvarFutData[i]);


                            nlines++;
                        } 
                        catch (Exception e)
                        {
                            Console.WriteLine("\nError Reading Future Data, ASC file may not be formed correctly.\n\n ");
                            log.Info("Error Reading Future Data, ASC file may not be formed correctly, Error information follows.", e);
                            return false ;
                        }
                    }
                }

                // read RETAINED Data
                for (int i = 0; i < (mvarDataprop[0] * mvarDataprop[6]); i++)
                {

                    try
                    {
                        // The retained values are read like the history values, mvarDataprop[6]
                        // per series across all series.
                        curline = asc.ReadLine().Replace(" ", "");
                        mvarRetData[i] = CheckValueDbl(curline);
                        log.Debug("RetData [" + i + "]: " + mvarRetData[i]);


                        nlines++;

                    } 
                    catch (Exception e)
                    {
                        // Unlike the other blocks, this failure also prints the full exception
                        // text to the console.
                        Console.WriteLine("\nError Reading Retained Data, Error information follows.\n\n " + e.ToString());
                        log.Info("Error Reading Retained Data, Error information follows.", e);
                        return false;
                    }


                }

                // For a well-formed file this equals the 3 + 8 + N + N + history + future +
                // retained total described above.
                Console.WriteLine("Data: read {0} lines\n", nlines);
                
            }                   
            catch (IOException e)
            {
                Console.WriteLine(e.ToString());
                log.Info("An error occured, details to follow:", e);
                return false;
            } 
            finally 
            {
                // asc stays null if the constructor threw, so the null check avoids a second
                // exception in the finally.
                if (asc != null) 
                    asc.Close();
            }


        } 
        else
        {
            // An empty path returns false without the console or log message given for other
            // missing paths.
            if (filepath.Equals("", StringComparison.Ordinal) )
			{
				return false;			
			}
            Console.WriteLine("Error Reading File {0}.\n", filepath);
            log.Info("Error Reading File: " + filepath);
            return false;
        }
        return true;
    }
    
    
    
    /// <summary>
    /// The setter clears the old builder before swapping in the new one, which also empties it for
    /// anyone still holding it. RunEngine later clears and refills whichever builder is current.
    /// </summary>
    public StringBuilder Spath
    {
        get 
        {
            return (mvarSpath);
        }
        set 
        {
            mvarSpath.Clear();
            mvarSpath = value;
        }
    }
    
    /// <summary>
    /// Each character is cast to a byte, keeping its low eight bits. Copying stops at the end of
    /// the string or at a NUL character. "AB" writes 65 and 66 into row i and leaves the rest as it
    /// was, which ReadASCFile has already cleared. A name longer than the row width would index
    /// past the row, so callers cut names to 22 characters first.
    /// </summary>
    static void setName(byte [,]name, int i, string sname)
    {
        for (int t = 0; (t < sname.Length) && ((byte)sname[t] != 0); t++)
        {
            name[i,t] = (byte)sname[t];
        }    
        
    }

    /// <summary>
    /// This reads at most 22 bytes of row i, stopping at the first zero byte, and decodes them as
    /// ASCII. For example, a row holding "SALES" followed by zeros yields "SALES".
    /// </summary>
    static void getName(byte [,]name, int i, string [] sname)
    {
        
        System.Text.Encoding enc = System.Text.Encoding.ASCII; 
        byte[] sBytes = new byte[MAX_SERIESNAMELENGTH];
        int scnt=0;
        // A full 22-byte row has no terminating zero, so the loop stops at the row width instead.
        for (int t = 0; (t < MAX_SERIESNAMELENGTH && (name[i,t] != '\0')); t++)
        {
            sBytes[t] = name[i,t];
            scnt++;
        }
        sname[i] = enc.GetString(sBytes,0,scnt);
        
    }

    /* Run the engine */
    public void RunEngine() 
    {

        // Only the part of the history that was read is copied to the native input. A file with 3
        // series of 60 observations copies 180 values.
        int histpts = mvarDataprop[0] * mvarDataprop[4];

        short k;
        short icaller = 4;

        short ilen = 256;

        // Counters from a previous run would otherwise stay in the entries the next call leaves
        // untouched.
        for (k=0; k < 40; k++)
            mvarModelp[k] = 0;

        // The native call works on these copies, so mvarDataprop and mvarHistData keep the values
        // as read for makeMSGraph and the properties.
        Array.Copy(mvarDataprop, 0, retDataprop, 0, 8);
        Array.Copy(mvarHistData, 0, retHistdata, 0, histpts);

        // Instruct the Engine to forecast our dataset
        Array.Clear(mvarModel, 0, mvarModel.Length);
        // The text buffers are emptied so rows from an earlier run cannot remain in the new
        // output. mvarForecast, mvarFit, mvarResiduals, mvarXinterv and mvarStatistics are not
        // cleared here, unlike mvarAdjusted.
        Array.Clear(bModel, 0, bModel.Length);
        Array.Clear(mvarFinalEQ, 0, mvarFinalEQ.Length);
        Array.Clear(bFinalEQ, 0, bFinalEQ.Length);
        Array.Clear(mvarAdjusted, 0, mvarAdjusted.Length);
        // The working directory replaces any text already in mvarSpath, including text assigned
        // through Spath.
        mvarSpath.Clear();
        mvarSpath.Append( Directory.GetCurrentDirectory());
        // The arrays are passed by reference to the native code, which fills the result arrays,
        // mvarModelp and mvarReturnc in place.
        AUTOBOX(ref icaller, mvarSpath, mvarObjective, retDataprop, bDataName, mvarDataType, retHistdata, 
            mvarFutData, mvarRetData, mvarModelp, bModel, bFinalEQ, mvarForecast, mvarFit, mvarResiduals, mvarAdjusted, mvarXinterv, mvarStatistics, ref  mvarReturnc, ref  ilen);

		// The return code is copied before anything else reads it, and Error keeps it until the
		// next run.
		Error = mvarReturnc;
		// Each name row is decoded back into text, one per series counted in retDataprop[0]. The
		// result is the series names the graphs use.
		for (k=0; k < retDataprop[0]; k++)
		{
			getName(bDataName, k, retDataName);
		}

		// Statistics are printed only for return code 0. Any other code is printed as an error,
		// and both cases are logged below.
		if (Error == 0)
		{
			Console.WriteLine("R2 Value = {0}\n", mvarStatistics[0]);
			Console.WriteLine("Total Forecasts = {0}\n", mvarStatistics[4]); 
		}
		else
		{
			Console.WriteLine("An error was returned by the Engine, error code: {0} \n", Error.ToString()); 
		}
		
		log.Info("Engine Return Code:" + mvarReturnc);
        // The loops are skipped entirely unless debug logging is on, so they cost nothing in
        // normal runs.
        if (log.IsDebugEnabled)
        {
            for (int i = 0; i < 8; i++)
            {
                log.Debug("DataProp[" + i + "] = " + retDataprop[i]);
            }

            for (int i = 0; i < 40; i++)
            {
                log.Debug("Modelp[" + i + "] = " + mvarModelp[i]);
            }
        }
    }

	/// <summary>
	/// This returns 0 for null, empty or unparsable text. TryParse leaves rtn at 0 when parsing
	/// fails. A point is the decimal separator whatever the machine's locale.
	/// </summary>
	private double CheckValueDbl(string str)
	{
		double rtn = 0;
		if (!String.IsNullOrEmpty (str))
		{
			double.TryParse(str, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
				System.Globalization.CultureInfo.InvariantCulture, out rtn);
			return rtn;
		} 
		else 
		{
			return 0;
		}
	}

	/// <summary>
	/// A blank or null line gives 0. Any other text must be a whole number that fits in a short,
	/// otherwise Int16.Parse throws and the caller treats the line as malformed. For example, "12"
	/// gives 12, while "1.5" throws.
	/// </summary>
	private short CheckValueInt(string str)
	{
		if (!String.IsNullOrEmpty(str))
		{
			return Int16.Parse(str);
		} 
		else 
		{
			return 0;
		}
	}

    /// <summary>
    /// With Seasonality 1, the period is 0 and the year is Begyr + CurrentObservation - 1.
    /// Otherwise the period steps once per observation after the first, and it wraps to 1 with the
    /// next year once it is a multiple of Seasonality. For example, Seasonality 12, begin period 11
    /// and observation 4 go 11, 12, then wrap to 1 in year Begyr+1, then 2. An observation of 1 or
    /// less returns the begin year and period.
    /// </summary>
    private void ConvertObservationToYearPeriod(int Begyr, int BegPeriod, int Seasonality, int CurrentObservation, out int ReturnYear, out int ReturnPeriod)
    {

        int co=0;

        if (Seasonality == 1)
        {
            ReturnYear = Begyr;
            ReturnPeriod = 0;
            if (CurrentObservation != 1)
            {
                ReturnYear = ReturnYear + (CurrentObservation - 1);
            }
            return;
        }

        ReturnPeriod = BegPeriod;
        ReturnYear = Begyr;

        if (CurrentObservation != 1)
        {
            for (co = 2; co <= CurrentObservation; co++)
            {
                if (ReturnPeriod % Seasonality == 0)
                {
                    ReturnPeriod = 0;
                    ReturnYear = ReturnYear + 1;
                }
                ReturnPeriod = ReturnPeriod + 1;
            }
        }

        return;
    }

    /// <summary>
    /// Builds one chart holding every series, then for each selected image hides all series, shows
    /// a subset, sets the Y range and saves a PNG named SeriesName plus a suffix inside sPath. A
    /// selected image that lacks data has its file deleted, while images not selected are left
    /// untouched on disk. Only the last series in the history block is plotted.
    /// </summary>
    public void makeMSGraph(string sPath, string SeriesName)
    {
        
        log.Debug("Enter makeMSGraph");
        // get the graph coordinates
        double tmax = 0, tmaxf = 0;
        double tmin = 0, tminf = 0;
        double tminfit, tmaxfit;

        if (NoGraphs)
        {
            log.Debug("No Graph Switch = True");
            return; 

        }
        // sPath = Selected Directory
        
        /*******Graphs************/
        int LastSeries = retDataprop[0] - 1;
        int NoOfPoints = 0;
        int initPlot = 0;
        int StartYear = 0;
        int LabelInterval = 0;
        int iHistIdxStart = 0;
        int iHistPoints = 0;
        // account for additional months
        initPlot = mvarDataprop[4] - (retDataprop[4] - mvarModelp[0]);
        NoOfPoints = retDataprop[4] - mvarModelp[0];
        // This is the offset of the last series' block. With 3 series of 60, iHistPoints is 180
        // and the plotted actuals start at index 120.
        iHistPoints = retDataprop[0] * retDataprop[4];
        iHistIdxStart = iHistPoints - retDataprop[4];

        int MargPlot = 0;

        MargPlot = initPlot + 1;
        

        // Returns before any chart is built, so no image is written or deleted for this series.
        if (NoOfPoints == 0)
        {
            Console.WriteLine("No Graphs were generated for this series because there were no plots returned by the Engine.\n\n");
            log.Info("No Graphs were generated for this series because there were no plots returned by the Engine.");
            return;
        }

        Title cht_title = new Title();
		

        Title tm_name = new Title();
       
        Legend legend1 = new Legend();

        string [] g_Labels = new string [NoOfPoints];

        
        double[] snData = new double[NoOfPoints];
        double[] fitData = new double[NoOfPoints];
        double[] resData = new double[NoOfPoints];
        double[] cleanData = new double[NoOfPoints];
        string sgraphpath = "";

        // Actuals come from the last block of the history copy, while fit, residuals and cleansed
        // values are all taken from index 0 of their buffers.
        Array.Copy(retHistdata, iHistIdxStart, snData, 0, NoOfPoints);
        Array.Copy(mvarFit, 0, fitData, 0, NoOfPoints);
        Array.Copy(mvarResiduals, 0, resData, 0, NoOfPoints);
        Array.Copy(mvarAdjusted, 0, cleanData, 0, NoOfPoints);

        double MaxSno = snData[0];
        double MinSno = snData[0];

        for (int i = 0; i < NoOfPoints; i++)
        {

            if (snData[i] > MaxSno) MaxSno = snData[i];
            if (snData[i] < MinSno) MinSno = snData[i];
        };

        // A flat series gets a lower bound of 0 so that the axis has a range. All values 5 give an
        // axis of 0..5, and all values 0 give 0..1 after the next line.
        if (MaxSno == MinSno) MinSno =0 ;   // avoid getting the same value
        if (MaxSno == 0) MaxSno = 1;    // just to avoid no graph scaling

        double MaxFit = fitData[0];
        double MinFit = fitData[0];

        for (int i = 0; i < NoOfPoints; i++)
        {

            if (fitData[i] > MaxFit) MaxFit = fitData[i];
            if (fitData[i] < MinFit) MinFit = fitData[i];
        };

        // A maximum of 0 is raised to 1 so that an all-zero fit still gets a 0..1 axis. The same
        // is done below for the cleansed and residual maxima.
        if (MaxFit == 0) MaxFit = 1;


        double MaxCleanSno = cleanData[0];
        double MinCleanSno = cleanData[0];

        for (int i = 0; i < NoOfPoints; i++)
        {

            if (cleanData[i] > MaxCleanSno) MaxCleanSno = cleanData[i];
            if (cleanData[i] < MinCleanSno) MinCleanSno = cleanData[i];
        };

        if (MaxCleanSno == 0) MaxCleanSno = 1;

        double MaxRes = resData[0];
        double MinRes = resData[0];

        for (int i = 0; i < NoOfPoints; i++)
        {

            if (resData[i] > MaxRes) MaxRes = resData[i];
            if (resData[i] < MinRes) MinRes = resData[i];
        };

        if (MaxRes == 0) MaxRes = 1;

        int StartPeriod = 0;

        // Labels begin at observation MargPlot of the as-read history, using the begin year, begin
        // period and Seasonality from the header.
        ConvertObservationToYearPeriod(mvarDataprop[2], mvarDataprop[3], mvarDataprop[1], MargPlot, out StartYear, out StartPeriod);
        MakeLabels(StartYear, StartPeriod, mvarDataprop[1], NoOfPoints, g_Labels);

        chart = new Chart();
        // The handler draws the logo watermark into each chart area while the image is painted,
        // which includes every SaveImage call below.
        chart.PostPaint += new EventHandler<ChartPaintEventArgs>(chart_PostPaint);

        chart.InitializeLifetimeService();

        // Sizes, tick marks, fonts, grid settings and colours all come from SYRINEXChartConfig.
        // These lines throw if it has not been set.
        chart.Size = new System.Drawing.Size(SYRINEXChartConfig.GraphSizeX,SYRINEXChartConfig.GraphSizeY);
        

        // Start Actuals
        ChartArea chartArea1 = new ChartArea();

        chartArea1.AxisX.MajorTickMark.Enabled = SYRINEXChartConfig.MajorTickEnabled;
        chartArea1.AxisY.MajorTickMark.Enabled = SYRINEXChartConfig.MajorTickEnabled;
        chartArea1.AxisX.MinorTickMark.Enabled = SYRINEXChartConfig.MinorTickEnabled;
        chartArea1.AxisY.MinorTickMark.Enabled = SYRINEXChartConfig.MinorTickEnabled;
        chartArea1.AxisX.IsLabelAutoFit = true;


        chartArea1.AxisX.LabelStyle.Font = new Font(SYRINEXChartConfig.XLableFont, SYRINEXChartConfig.XLableFontSize);
        chartArea1.AxisY.LabelStyle.Font = new Font(SYRINEXChartConfig.YLableFont, SYRINEXChartConfig.YLableFontSize);

        // Labels are spaced so that long series show about sixteen labels. With integer division,
        // 45 points give an interval of 2 and 200 points give 12, while 25 points give 3.
        if (NoOfPoints <= 10)
        {
            LabelInterval = 1;
        }
        else
            if (NoOfPoints <= 20)
            {
                LabelInterval = 2;
            }
        else
            if (NoOfPoints <= 30)
            {
                LabelInterval = 3;
            }
        else
                LabelInterval = (NoOfPoints / 16);

        chartArea1.AxisX.IntervalOffsetType = DateTimeIntervalType.Days;
        chartArea1.AxisX.IntervalAutoMode = IntervalAutoMode.FixedCount;
        chartArea1.AxisX.Interval = LabelInterval;
        chartArea1.AxisX.MajorGrid.LineColor = SYRINEXChartConfig.GridColor;
        chartArea1.AxisY.MajorGrid.LineColor = SYRINEXChartConfig.GridColor;
        chartArea1.AxisX.MinorGrid.LineColor = SYRINEXChartConfig.GridColor;
        chartArea1.AxisY.MinorGrid.LineColor = SYRINEXChartConfig.GridColor;
        chartArea1.AxisX.MajorGrid.Enabled = SYRINEXChartConfig.GridEnabled;
        chartArea1.AxisX.MinorGrid.Enabled = SYRINEXChartConfig.GridEnabled;
        chartArea1.AxisY.MajorGrid.Enabled = SYRINEXChartConfig.GridEnabled;
        chartArea1.AxisY.MinorGrid.Enabled = SYRINEXChartConfig.GridEnabled;

        chartArea1.AxisY.IsMarginVisible = SYRINEXChartConfig.IsMarginVisible;
        chartArea1.AxisX.IsMarginVisible = SYRINEXChartConfig.IsMarginVisible;
        
        // Every image uses this single chart area, reached later as ChartAreas[0].
        chart.ChartAreas.Add(chartArea1);

        // The actuals series is named after the series, and every later lookup of it goes through
        // retDataName[LastSeries]. A series named "Forecast", "Lower", "Upper", "Cleansed Data",
        // "Fitted Data" or "Residuals" would clash with the fixed series added below.
        Series seriesActuals = new Series();
        seriesActuals.Name = retDataName[LastSeries];
        seriesActuals.Color = SYRINEXChartConfig.ColorActuals;
        seriesActuals.BorderWidth = SYRINEXChartConfig.BorderWidth;
        seriesActuals.BorderDashStyle = ChartDashStyle.Solid;
        seriesActuals.ChartType = SeriesChartType.Line;
        seriesActuals.XValueType = ChartValueType.String;
        seriesActuals.MarkerSize = 2;
        seriesActuals.MarkerStyle = MarkerStyle.Circle;      
        seriesActuals.MarkerBorderColor = SYRINEXChartConfig.ColorActuals;
        seriesActuals.MarkerBorderWidth = SYRINEXChartConfig.BorderWidth;
        seriesActuals.EmptyPointStyle.BorderWidth = 0;
        seriesActuals.EmptyPointStyle.MarkerStyle = MarkerStyle.None;
        
		chart.Series.Add(seriesActuals);

        // The labels are strings, so points are placed by position rather than by value. The
        // intervention labels added right after index these points, so the actuals must be bound
        // first.
        chart.Series[retDataName[LastSeries]].Points.DataBindXY(g_Labels, snData);
        // market the interventions
        WriteInterventionLabels(chart, retDataName[LastSeries]);
        
        // end Actuals
        
        // start forecast plot
        if (mvarModelp[0] > 0)
        {

            // The forecast arrays and labels are sized by the forecast count. With 12 forecasts,
            // each holds 12 entries.
            int iTotal = mvarModelp[0];
            int iForeYear =0, iForePeriod = 0;

            double[] dOrig = new double[iTotal];
            double[] dLower = new double[iTotal];
            double[] dUpper = new double[iTotal];
            string[] g_fLabels = new string[iTotal];


            // Bounds are drawn only when the buffer holds three blocks. With 12 forecasts and
            // mvarModelp[7] = 36, bounds are drawn, while mvarModelp[7] = 12 sets NoLimits on the
            // instance.
            if ((mvarModelp[0]*3) != mvarModelp[7])
            {
                // do not plot the limits
                NoLimits = true;
            }
            
            // Forecast labels start one observation after the read history. With 60 observations
            // read, the first label is the one for observation 61.
            ConvertObservationToYearPeriod(mvarDataprop[2], mvarDataprop[3], mvarDataprop[1], (mvarDataprop[4]+1), out iForeYear, out iForePeriod);
            MakeLabels(iForeYear, iForePeriod, mvarDataprop[1], iTotal, g_fLabels);
            

            // FORE
            Array.Copy(mvarForecast, 0, dOrig, 0, iTotal);
            if (!NoLimits)
            {
                // Lower bounds follow the point forecasts in the buffer and upper bounds follow
                // the lower ones. When NoLimits is set, dLower and dUpper stay all zero.
                Array.Copy(mvarForecast, iTotal, dLower, 0, iTotal);
                Array.Copy(mvarForecast, (iTotal * 2), dUpper, 0, iTotal);
            } 


            Series seriesFore = new Series();
            seriesFore.Name = "Forecast";
            seriesFore.Color = SYRINEXChartConfig.ColorForecasts;
            seriesFore.BorderWidth = SYRINEXChartConfig.BorderWidth;
            seriesFore.BorderDashStyle = ChartDashStyle.Solid;
            seriesFore.ChartType = SeriesChartType.Line;
            seriesFore.XValueType = ChartValueType.String;
            seriesFore.MarkerSize = 4;
            seriesFore.MarkerStyle = MarkerStyle.Circle;
            
            seriesFore.MarkerBorderColor = SYRINEXChartConfig.ColorForecasts;
            seriesFore.MarkerBorderWidth = 1;
            
            seriesFore.EmptyPointStyle.BorderWidth = 0;

			seriesFore.EmptyPointStyle.MarkerStyle = MarkerStyle.None;
            
			chart.Series.Add(seriesFore);
            // Every series except the actuals is added disabled and hidden from the legend. Each
            // image block below turns on only the series it needs.
            chart.Series["Forecast"].Enabled = false;
            chart.Series["Forecast"].IsVisibleInLegend = false;


            Series seriesLower = new Series();
            seriesLower.Name = "Lower";
            seriesLower.Color = SYRINEXChartConfig.ColorLower;
            seriesLower.BorderWidth = SYRINEXChartConfig.BorderWidth;
            seriesLower.BorderDashStyle = ChartDashStyle.Solid;
            seriesLower.ChartType = SeriesChartType.Line;
            seriesLower.XValueType = ChartValueType.String;
            seriesLower.MarkerSize = 4;
            seriesLower.MarkerStyle = MarkerStyle.Circle;
            seriesLower.MarkerBorderColor = SYRINEXChartConfig.ColorLower;
            seriesLower.MarkerBorderWidth = 1;
            seriesLower.EmptyPointStyle.BorderWidth = 0;
            seriesLower.EmptyPointStyle.MarkerStyle = MarkerStyle.None;
            chart.Series.Add(seriesLower);
            chart.Series["Lower"].Enabled = false;
            chart.Series["Lower"].IsVisibleInLegend = false;

            Series seriesUpper = new Series();
            seriesUpper.Name = "Upper";
            seriesUpper.Color =  SYRINEXChartConfig.ColorUpper;
            seriesUpper.BorderWidth = SYRINEXChartConfig.BorderWidth;
            seriesUpper.BorderDashStyle = ChartDashStyle.Solid;
            seriesUpper.ChartType = SeriesChartType.Line;
            seriesUpper.XValueType = ChartValueType.String;
            seriesUpper.MarkerSize = 4;
            seriesUpper.MarkerStyle = MarkerStyle.Circle;
            seriesUpper.MarkerBorderColor = SYRINEXChartConfig.ColorUpper;
            seriesUpper.MarkerBorderWidth = 1;
            seriesUpper.EmptyPointStyle.BorderWidth = 0;
            seriesUpper.EmptyPointStyle.MarkerStyle = MarkerStyle.None;
            chart.Series.Add(seriesUpper);
            chart.Series["Upper"].Enabled = false;
            chart.Series["Upper"].IsVisibleInLegend = false;
            
            // With bounds, the forecast range covers the point forecasts and both bound series.
            // Without bounds, it covers only the point forecasts.
            if (NoLimits)
            {
                tmaxf = dOrig[0];
                tminf = dOrig[0];

                for (int i = 0; i < iTotal; i++)
                {
                    if (dOrig[i] > tmaxf)
                        tmaxf = dOrig[i];

                    if (dOrig[i] < tminf)
                        tminf = dOrig[i];

                }
            } 
            else 
            {
                tmaxf = dOrig[0];
                tminf = dOrig[0];

                for (int i = 0; i < iTotal; i++)
                {
                    if (dOrig[i] > tmaxf)
                        tmaxf = dOrig[i];

                    if (dOrig[i] < tminf)
                        tminf = dOrig[i];

                    if (dUpper[i] > tmaxf)
                        tmaxf = dUpper[i];

                    if (dUpper[i] < tminf)
                        tminf = dUpper[i];

                    if (dLower[i] > tmaxf)
                        tmaxf = dLower[i];

                    if (dLower[i] < tminf)
                        tminf = dLower[i];

                }

            }

            // A zero maximum is raised to 1 so that a forecast of all zeros still gets a range.
            if (tmaxf == 0)
                tmaxf = 1;

            // Padding with NoOfPoints NaN values places the first forecast at position NoOfPoints
            // + 1, just after the last actual on the shared X axis.
            for (int i = 0; i < NoOfPoints; i++)
            {
                chart.Series["Forecast"].Points.AddY(Double.NaN);
                if (!NoLimits)
                {
                    chart.Series["Upper"].Points.AddY(Double.NaN);
                    chart.Series["Lower"].Points.AddY(Double.NaN);
                }
            }

            // Each forecast is appended after the padding with its own label, and the bounds
            // follow when NoLimits is off.
            for (int i = 0; i < mvarModelp[0]; i++)
            {
                
                chart.Series["Forecast"].Points.AddXY(g_fLabels[i], dOrig[i]);
                if (!NoLimits)
                {
                    chart.Series["Upper"].Points.AddXY(g_fLabels[i], dUpper[i]);
                    chart.Series["Lower"].Points.AddXY(g_fLabels[i], dLower[i]);
                }

                // This writes only to attached debug listeners. The bound values printed are zeros
                // when NoLimits is set.
                System.Diagnostics.Debug.WriteLine("Labels:Forecast Data = {0} d {1} u {2} : l {3} : ", new object[] 
                { 
                    g_fLabels[i],
                    dOrig[i],
                    dUpper[i],
                    dLower[i]
                });
                
            }

            int ic = 0;
            // The padding points are marked empty, so the line starts at the first forecast
            // instead of joining the NaN padding.
            foreach (DataPoint dp in chart.Series["Forecast"].Points) 
            {
                if (ic >= NoOfPoints)
                    break;
                System.Diagnostics.Debug.WriteLine("Forecast: {0} : {1}", ic, dp.YValues[0]); 
                dp.IsEmpty = true;
                ic++;
            } 

            // The bound series were padded only when NoLimits was off, so they are marked empty
            // only in that case.
            if (!NoLimits)
            {
                ic = 0;
                foreach (DataPoint dp in chart.Series["Upper"].Points) 
                {
                    if (ic >= NoOfPoints)
                        break;
                    System.Diagnostics.Debug.WriteLine("Forecast: {0} : {1}", ic, dp.YValues[0]); 
                    dp.IsEmpty = true;
                    ic++;
                } 

                ic = 0;
                foreach (DataPoint dp in chart.Series["Lower"].Points) 
                {
                    if (ic >= NoOfPoints)
                        break;
                    System.Diagnostics.Debug.WriteLine("Forecast: {0} : {1}", ic, dp.YValues[0]); 
                    dp.IsEmpty = true;
                    ic++;
                } 
            }
           
        } else
            log.Info("No forecasts have been generated.");

        // ModelP = 6 series positions
       
        if (mvarModelp[6] > 0)
        {
            // The cleansed series is added only when this counter is positive. Every block that
            // looks it up by name checks the same counter first, since indexing a missing series
            // by name throws.
            log.Debug("Setup Cleansed Series. mvarModelp[6] > 0");

            Series seriesClean = new Series();
            seriesClean.Name = "Cleansed Data";
            seriesClean.Color = SYRINEXChartConfig.ColorCleansed;
            seriesClean.BorderWidth = SYRINEXChartConfig.BorderWidth;
            seriesClean.BorderDashStyle = ChartDashStyle.Solid;
            seriesClean.ChartType = SeriesChartType.Line;
            seriesClean.XValueType = ChartValueType.String;
            seriesClean.MarkerSize = 4;
            seriesClean.MarkerStyle = MarkerStyle.Circle;
            seriesClean.MarkerBorderColor = SYRINEXChartConfig.ColorCleansed;
            seriesClean.MarkerBorderWidth = 1;
            seriesClean.EmptyPointStyle.BorderWidth = 0;

            seriesClean.EmptyPointStyle.MarkerStyle = MarkerStyle.None;

            chart.Series.Add(seriesClean);
            chart.Series["Cleansed Data"].Points.DataBindXY(g_Labels,cleanData );
            chart.Series["Cleansed Data"].Enabled = false;
            chart.Series["Cleansed Data"].IsVisibleInLegend = false;

        }
        if (mvarModelp[4] > 0)
        {
            // The fitted series shares the labels of the actuals. The images that look it up by
            // name check mvarModelp[4] first.
            log.Debug("Setup Fitted Series Modelp[4] > 0");

            Series seriesFit = new Series();
            seriesFit.Name = "Fitted Data";
            seriesFit.Color = SYRINEXChartConfig.ColorFitted;
            seriesFit.BorderWidth = SYRINEXChartConfig.BorderWidth;
            seriesFit.BorderDashStyle = ChartDashStyle.Solid;
            seriesFit.ChartType = SeriesChartType.Line;
            seriesFit.XValueType = ChartValueType.String;
            seriesFit.MarkerSize = 4;
            seriesFit.MarkerStyle = MarkerStyle.Circle;
            seriesFit.MarkerBorderColor = SYRINEXChartConfig.ColorFitted;
            seriesFit.MarkerBorderWidth = 1;
            chart.Series.Add(seriesFit);
            chart.Series["Fitted Data"].Points.DataBindXY(g_Labels, fitData);
           
            chart.Series["Fitted Data"].Enabled = false;
            chart.Series["Fitted Data"].IsVisibleInLegend = false;

        }
        if (mvarModelp[5] > 0)
        {
            // The residual series shares the labels of the actuals. The images that look it up by
            // name check mvarModelp[5] first.
            log.Debug("Setup Residuals Series Modelp[5] > 0");

            Series seriesRes = new Series();
            seriesRes.Name = "Residuals";
            seriesRes.Color = SYRINEXChartConfig.ColorResiduals;
            seriesRes.BorderWidth = SYRINEXChartConfig.BorderWidth;
            seriesRes.BorderDashStyle = ChartDashStyle.Solid;
            seriesRes.ChartType = SeriesChartType.Line;
            seriesRes.XValueType = ChartValueType.String;
            seriesRes.MarkerSize = 4;
            seriesRes.MarkerStyle = MarkerStyle.Circle;
            seriesRes.MarkerBorderColor = SYRINEXChartConfig.ColorResiduals;
            seriesRes.MarkerBorderWidth = 1;
            chart.Series.Add(seriesRes);
            
            chart.Series["Residuals"].Points.DataBindXY(g_Labels, resData);
            chart.Series["Residuals"].Enabled = false;
            chart.Series["Residuals"].IsVisibleInLegend = false;

        }

        
        chart.BorderlineColor = SYRINEXChartConfig.ColorBorderLine;
        chart.BorderlineWidth = SYRINEXChartConfig.WidthBorderLine;
        chart.BorderlineDashStyle = ChartDashStyle.Solid;

        chart.AntiAliasing = AntiAliasingStyles.All;
        chart.TextAntiAliasingQuality = TextAntiAliasingQuality.High;

        // The legend lists only series whose IsVisibleInLegend is true, which each image sets for
        // the series it shows.
        legend1.Name = "Legend1";
        legend1.Docking = Docking.Bottom;
        chart.Legends.Add(legend1);

            chart.BorderSkin.BorderDashStyle = ChartDashStyle.Solid;
            chart.BorderSkin.BorderColor = System.Drawing.Color.Black;
            chart.BorderSkin.BorderWidth = 5;        
         
        // The title is named by the SeriesName argument, and each image finds it through
        // chart.Titles[SeriesName] to change its text.
        cht_title.Text = seriesActuals.Name;
        cht_title.Name = SeriesName;
        cht_title.ForeColor = SYRINEXChartConfig.ColorTitle;
        cht_title.BackColor = System.Drawing.Color.White;
        cht_title.Docking = Docking.Top;
        cht_title.Font = new System.Drawing.Font("Trebuchet MS", 14.25F, FontStyle.Bold);
        chart.Titles.Add(cht_title);
        
        // This footer shows the input file path on every image.
        tm_name.Text = "Graph Generated using file: " + FileName;
        tm_name.Name = "Time";
        tm_name.ForeColor = System.Drawing.Color.Black;
        tm_name.Docking = Docking.Bottom;
        tm_name.Alignment = System.Drawing.ContentAlignment.BottomRight;
        tm_name.Font = new System.Drawing.Font("Trebuchet MS", 12, FontStyle.Bold);
        chart.Titles.Add(tm_name);

        // create the actuals graph
        if (!SelGraph || (SelGraph  && ActGraph))
        {
			// When no image switch is given, SelGraph is false and this image is drawn together
			// with every other image that has data.
			sgraphpath = Path.Combine(sPath, SeriesName + "Act" + ".png");
			if (NoOfPoints > 0)
			{
				log.Debug("Start Actuals Graph.");
				// This first image does not call GraphDisableSeries. The other series were all
				// added disabled, so only the actuals appear.
				chart.Titles[SeriesName].Text = " Actuals - " + (seriesActuals.Name);

				chart.ChartAreas[0].AxisY.Minimum = MinSno;
				chart.ChartAreas[0].AxisY.Maximum = MaxSno;
				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
				chart.Invalidate();
				chart.SaveImage(sgraphpath, ChartImageFormat.Png);
				log.Debug("End Actuals Graph.");
			}
			else
			{
				log.Debug("Delete Draw Actuals Graph file.");
				try
				{
					File.Delete(sgraphpath);
				}
				catch (Exception e)
				{
					log.Debug("Error Deleting Actuals Graph(file may not exist). Error information to follow:", e);
				}

			}
        }

        if (!SelGraph || (SelGraph  && ActForeGraph))
        {
			string graphFile = Path.Combine(sPath, SeriesName + "ActFore" + ".png");
			if (mvarModelp[0] > 0 && NoOfPoints > 0)
			{
				log.Debug("Enter Draw Acuals/Forecast Graph.");
				// Hiding every series first clears whatever the previous image enabled, so each
				// image shows only the series listed in its block.
				GraphDisableSeries(chart);

				chart.Titles[SeriesName].Text = " Actuals & Forecast - " + (seriesActuals.Name);

				chart.Series[retDataName[LastSeries]].Enabled = true;
				chart.Series[retDataName[LastSeries]].IsVisibleInLegend = true;
				chart.Series["Forecast"].Enabled = true;
				chart.Series["Forecast"].BorderWidth = SYRINEXChartConfig.BorderWidth;
				chart.Series["Forecast"].IsVisibleInLegend = true;
                chart.Series["Forecast"].EmptyPointStyle.BorderWidth = 0;
                chart.Series["Forecast"].EmptyPointStyle.MarkerStyle = MarkerStyle.None;
                // The transparent empty points stop the padding before the forecasts from drawing
                // markers or line segments.
                chart.Series["Forecast"].EmptyPointStyle.Color = System.Drawing.Color.Transparent;

				if (!NoLimits)
				{
					chart.Series["Lower"].Enabled = true;
					chart.Series["Lower"].IsVisibleInLegend = true;
                    chart.Series["Lower"].EmptyPointStyle.BorderWidth = 0;
                    chart.Series["Lower"].EmptyPointStyle.MarkerStyle = MarkerStyle.None;
                    chart.Series["Lower"].EmptyPointStyle.Color = System.Drawing.Color.Transparent;
					chart.Series["Upper"].Enabled = true;
					chart.Series["Upper"].IsVisibleInLegend = true;
                    chart.Series["Upper"].EmptyPointStyle.BorderWidth = 0;
                    chart.Series["Upper"].EmptyPointStyle.MarkerStyle = MarkerStyle.None;
                    chart.Series["Upper"].EmptyPointStyle.Color = System.Drawing.Color.Transparent;
				}

				// The Y range covers both the actuals and the forecasts, including the bounds when
				// they are shown.
				tmax = snData[0];
				tmin = snData[0];

				if (MaxSno > tmax)
					tmax = MaxSno;
				if (tmaxf > tmax)
					tmax = tmaxf;
				if (MinSno < tmin)
					tmin = MinSno;
				if (tminf < tmin)
					tmin = tminf;

				chart.ChartAreas[0].AxisY.Minimum = tmin;
				chart.ChartAreas[0].AxisY.Maximum = tmax;
				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
				chart.Invalidate();

				chart.SaveImage(graphFile, ChartImageFormat.Png);
				log.Debug("Exit Draw Acuals/Forecast Graph.");
			}
			else
			{
                log.Debug("Delete Draw Acuals/Forecast Graph file.");
                try
                {
					File.Delete(graphFile);
                }
                catch (Exception e)
                {
                    log.Debug("Error Deleting Acuals/Forecast Graph(file may not exist). Error information to follow:", e);
                }

			}
        }

        // This widens only the forecast range, which is used by the forecast images below. The
        // range of the image above was already set, and this step runs whichever images are drawn.
        if (tminf == tmaxf)
        {
            if (tminf == 0)
                tmaxf = tmaxf + 1;
            else
                tminf = tminf - 1;
        }

        if (!SelGraph || (SelGraph && ForeGraph))
        {
			// The forecast image needs forecasts only. It does not depend on NoOfPoints, because
			// the view is zoomed past the actuals.
			string graphFile = Path.Combine(sPath, SeriesName + "Fore" + ".png");
            if (mvarModelp[0] > 0)
            {
                log.Debug("Enter Forecast Graph.");
                GraphDisableSeries(chart);
                
                chart.Series["Forecast"].Enabled = true;
                chart.Series["Forecast"].IsVisibleInLegend = true;
                chart.Titles[SeriesName].Text = " Forecast - " + (seriesActuals.Name);
                if (!NoLimits)
                {
                    chart.Series["Upper"].Enabled = true;
                    chart.Series["Upper"].IsVisibleInLegend = true;
                    chart.Series["Lower"].Enabled = true;
                    chart.Series["Lower"].IsVisibleInLegend = true;
                }

                chart.ChartAreas[0].AxisY.Minimum = tminf;
                chart.ChartAreas[0].AxisY.Maximum = tmaxf;
                chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
                chart.Invalidate();
                // The view shows only the forecast positions. With 60 actuals and 12 forecasts,
                // positions 61 to 72 are shown. The zoom is reset after saving so the later images
                // see the full axis.
                chart.ChartAreas[0].AxisX.ScaleView.Zoom(NoOfPoints + 1 , mvarModelp[0] + NoOfPoints);
                chart.ChartAreas[0].AxisX.ScrollBar.Enabled = false;
                chart.SaveImage(graphFile, ChartImageFormat.Png);
                chart.ChartAreas[0].AxisX.ScaleView.ZoomReset();
                log.Debug("Exit Forecast Graph.");
            }
            else
            {
                log.Debug("Delete Forecast Graph file.");
                try
                {
					File.Delete(graphFile);
                }
                catch (Exception e)
                {
                    log.Debug("Error Deleting Forecast Graph(file may not exist). Error information to follow:", e);
                }

            }
        }
        
        if (!SelGraph || (SelGraph && ActCleanseGraph))
        {
			// File.Delete does not throw for a missing file, so the unguarded delete before saving
			// replaces any earlier image.
			string graphFile = Path.Combine(sPath, SeriesName + "ActCleanse" + ".png");
			if (mvarModelp[6] > 0 && NoOfPoints > 0)
			{
				log.Debug("Enter Actuals Cleansed Graph.");
				chart.Titles[SeriesName].Text = " Actuals & Cleansed " + (seriesActuals.Name);

				GraphDisableSeries(chart);

				chart.Series["Cleansed Data"].Enabled = true;
				// The Y range covers the actuals and the cleansed values together, so neither line
				// is clipped.
				chart.Series["Cleansed Data"].IsVisibleInLegend = true;
				chart.Series[retDataName[LastSeries]].Enabled = true;
				chart.Series[retDataName[LastSeries]].IsVisibleInLegend = true;
				tmax = snData[0];
				tmin = snData[0];

				if (MaxSno > tmax)
					tmax = MaxSno;
				if (MaxCleanSno > tmax)
					tmax = MaxCleanSno;
				if (MinSno < tmin)
					tmin = MinSno;
				if (MinCleanSno < tmin)
					tmin = MinCleanSno;
				chart.ChartAreas[0].AxisY.Minimum = tmin;
				chart.ChartAreas[0].AxisY.Maximum = tmax;
				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
				chart.Invalidate();
				File.Delete(graphFile);

				chart.SaveImage(graphFile, ChartImageFormat.Png);
				log.Debug("Exit Actuals Cleansed Graph.");
			}
			else
			{
				log.Debug("Delete Actuals/Cleansed Graph file.");
				try
				{
					File.Delete(graphFile);
				}
				catch (Exception e)
				{
					log.Debug("Error Deleting Actuals/Cleansed Graph(file may not exist). Error information to follow:", e);
				}

			}
        }
        if (!SelGraph || (SelGraph &&  ActFitGraph))
        {
			string graphFile = Path.Combine(sPath, SeriesName + "ActFit" + ".png");
			// Actuals and fitted values share positions, and the Y range covers both.
			if (mvarModelp[4] > 0 && NoOfPoints > 0)
			{
				log.Debug("Enter Actuals Fitted Graph.");
				chart.Titles[SeriesName].Text = " Actuals & Fitted " + (seriesActuals.Name);

				GraphDisableSeries(chart);

				chart.Series["Fitted Data"].Enabled = true;
				chart.Series["Fitted Data"].IsVisibleInLegend = true;
				chart.Series[retDataName[LastSeries]].Enabled = true;
				chart.Series[retDataName[LastSeries]].IsVisibleInLegend = true;
				tmax = snData[0];
				tmin = snData[0];

				if (MaxSno > tmax)
					tmax = MaxSno;
				if (MinSno < tmin)
					tmin = MinSno;
				if (MaxFit > tmax)
					tmax = MaxFit;
				if (MinFit < tmin)
					tmin = MinFit;
				chart.ChartAreas[0].AxisY.Minimum = tmin;
				chart.ChartAreas[0].AxisY.Maximum = tmax;
				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
				chart.Invalidate();
				chart.SaveImage(graphFile, ChartImageFormat.Png);
				log.Debug("Exit Actuals Fitted Graph.");
			}
			else
			{
				log.Debug("Delete Actuals/Fitted Graph file.");
				try
				{
					File.Delete(graphFile);
				}
				catch (Exception e)
				{
					log.Debug("Error Deleting Actuals/Fitted Graph(file may not exist). Error information to follow:", e);
				}

			}
        }


        if (!SelGraph || (SelGraph && ActFitForeGraph))
        {
			string graphFile = Path.Combine(sPath, SeriesName + "ActFitFore" + ".png");
			// Needs forecasts and fitted values together. The range merges actuals, fit and
			// forecasts, including the bounds when they are shown.
			if (mvarModelp[0] > 0 && NoOfPoints > 0 && mvarModelp[4] > 0)
			{
				log.Debug("Enter Actuals Fitted Forecast Graph.");
				chart.Titles[SeriesName].Text = " Actuals/Fitted & Forecast " + (seriesActuals.Name);

				GraphDisableSeries(chart);

				chart.Series["Fitted Data"].Enabled = true;
				chart.Series["Fitted Data"].IsVisibleInLegend = true;
				chart.Series[retDataName[LastSeries]].Enabled = true;
				chart.Series[retDataName[LastSeries]].IsVisibleInLegend = true;
				chart.Series["Forecast"].Enabled = true;
				chart.Series["Forecast"].IsVisibleInLegend = true;
				if (!NoLimits)
				{    
					chart.Series["Upper"].Enabled = true;
					chart.Series["Upper"].IsVisibleInLegend = true;
					chart.Series["Lower"].Enabled = true;
					chart.Series["Lower"].IsVisibleInLegend = true;
				}
				tmax = snData[0];
				tmin = snData[0];

				if (MaxSno > tmax)
					tmax = MaxSno;
				if (MaxFit > tmax)
					tmax = MaxFit;
				if (tmaxf > tmax)
					tmax = tmaxf;
				if (MinSno < tmin)
					tmin = MinSno;
				if (MinFit < tmin)
					tmin = MinFit;
				if (tminf < tmin)
					tmin = tminf;
				chart.ChartAreas[0].AxisY.Minimum = tmin;
				chart.ChartAreas[0].AxisY.Maximum = tmax;
				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
				chart.Invalidate();

				chart.SaveImage(graphFile, ChartImageFormat.Png);
				log.Debug("Exit Actuals Fitted Forecast Graph.");
			}
			else
			{
				log.Debug("Delete Draw Acuals/Fit/Forecast Graph file.");
				try
				{
					File.Delete(graphFile);
				}
				catch (Exception e)
				{
					log.Debug("Error Deleting Acuals/Fit/Forecast Graph(file may not exist). Error information to follow:", e);
				}

			}
        }

        // This variant is drawn only when no image switch is given and bounds are on. It repeats
        // the ActFitFore image without the Upper and Lower series and saves it with the NL suffix.
        if (!SelGraph && !ActFitForeGraph && !NoLimits)
        {
            string graphFile = Path.Combine(sPath, SeriesName + "ActFitForeNL" + ".png");
            if (mvarModelp[0] > 0 && NoOfPoints > 0 && mvarModelp[4] > 0)
            {
                log.Debug("Enter Actuals Fitted Forecast Graph.");
                chart.Titles[SeriesName].Text = " Actuals/Fitted & Forecast " + (seriesActuals.Name); 

                GraphDisableSeries(chart);
                
                chart.Series["Fitted Data"].Enabled = true;
                chart.Series["Fitted Data"].IsVisibleInLegend = true;
                chart.Series[retDataName[LastSeries]].Enabled = true;
                chart.Series[retDataName[LastSeries]].IsVisibleInLegend = true;
                chart.Series["Forecast"].Enabled = true;
                chart.Series["Forecast"].IsVisibleInLegend = true;

                tmax = snData[0];
                tmin = snData[0];

                if (MaxSno > tmax)
                    tmax = MaxSno;
                if (MaxFit > tmax)
                    tmax = MaxFit;
                if (tmaxf > tmax)
                    tmax = tmaxf;
                if (MinSno < tmin)
                    tmin = MinSno;
                if (MinFit < tmin)
                    tmin = MinFit;
                if (tminf < tmin)
                    tmin = tminf;
                chart.ChartAreas[0].AxisY.Minimum = tmin;
                chart.ChartAreas[0].AxisY.Maximum = tmax;
                chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";
                chart.Invalidate();
 
                chart.SaveImage(graphFile, ChartImageFormat.Png);
                log.Debug("Exit Actuals Fitted Forecast Graph.");
            }
            else
            {
                log.Debug("Delete Draw Acuals/Fit/Forecast Graph file.");
                try
                {
					File.Delete(graphFile);
                }
                catch (Exception e)
                {
                    log.Debug("Error Deleting Acuals/Fit/Forecast Graph(file may not exist). Error information to follow:", e);
                }

            }
        }

        if (!SelGraph || (SelGraph && FitForeGraph))
        {
			string graphFile = Path.Combine(sPath, SeriesName + "FitFore" + ".png");
            // This image does not check NoOfPoints. Its range spans only the fit and the
            // forecasts, starting from the first fitted value.
            if (mvarModelp[0] > 0 && mvarModelp[4] > 0)
            {

                log.Debug("Enter Fitted Forecast Graph.");
                chart.Titles[SeriesName].Text = " Fitted & Forecast - " + (seriesActuals.Name);

                GraphDisableSeries(chart);
                
                chart.Series["Fitted Data"].Enabled = true;
                chart.Series["Fitted Data"].IsVisibleInLegend = true;
                chart.Series["Forecast"].Enabled = true;
                chart.Series["Forecast"].IsVisibleInLegend = true;
                if (!NoLimits)
                {
                    chart.Series["Upper"].Enabled = true;
                    chart.Series["Upper"].IsVisibleInLegend = true;
                    chart.Series["Lower"].Enabled = true;
                    chart.Series["Lower"].IsVisibleInLegend = true;
                }
                tmaxfit = fitData[0];
                tminfit = fitData[0];

                if (MaxFit > tmaxfit)
                    tmaxfit = MaxFit;
                if (tmaxf > tmaxfit)
                    tmaxfit = tmaxf;
                if (MinFit < tminfit)
                    tminfit = MinFit;
                if (tminf < tminfit)
                    tminfit = tminf;
                chart.ChartAreas[0].AxisY.Minimum = tminfit;
                chart.ChartAreas[0].AxisY.Maximum = tmaxfit;
                chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";    
                chart.Invalidate();

                chart.SaveImage(graphFile, ChartImageFormat.Png);
                log.Debug("Exit Fitted Forecast Graph.");
            }
            else
            {
                log.Debug("Delete Fit/Forecast Graph file.");
                try
                {
					File.Delete(graphFile);
                }
                catch (Exception e)
                {
                    log.Debug("Error Deleting Fit/Forecast Graph(file may not exist). Error information to follow:", e);
                }

            }
        }

        // Both -R and -AR select this image. It plots actuals and residuals against one Y range.
        if (!SelGraph || (SelGraph && (ResGraph || ActResGraph)))
        {
			string graphFile = Path.Combine(sPath, SeriesName + "ActRes" + ".png");
			if (mvarModelp[5] > 0 && NoOfPoints > 0)
			{

				log.Debug("Enter Draw Acutals/Residuals Graph");
				chart.Titles[SeriesName].Text = " Actuals & Residuals - " + (seriesActuals.Name);

				GraphDisableSeries(chart);

				chart.Series[retDataName[LastSeries]].Enabled = true;
				chart.Series[retDataName[LastSeries]].IsVisibleInLegend = true;
				chart.Series["Residuals"].Enabled = true;
				chart.Series["Residuals"].IsVisibleInLegend = true;

				tmax = snData[0];
				tmin = snData[0];

				if (MaxSno > tmax)
					tmax = MaxSno;
				if (MaxRes > tmax)
					tmax = MaxRes;
				if (MinSno < tmin)
					tmin = MinSno;
				if (MinRes < tmin)
					tmin = MinRes;

				chart.ChartAreas[0].AxisY.Minimum = tmin;
				chart.ChartAreas[0].AxisY.Maximum = tmax;
				// The axes cross at zero so residuals are read against a zero line. These settings
				// stay on the chart area for the residual-only image that follows.
				chart.ChartAreas[0].AxisX.Crossing = 0;
				chart.ChartAreas[0].AxisY.Crossing = 0;
				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";    
				chart.ChartAreas[0].AxisX.IsMarksNextToAxis = false;
				chart.ChartAreas[0].AxisY.IsMarksNextToAxis = true;
				chart.Invalidate();

				chart.SaveImage(graphFile, ChartImageFormat.Png);
				log.Debug("Exit Actuals/Residuals Graph.");
			}
			else
			{
				log.Debug("Delete Acuals/Residuals Graph file.");
				try
				{
					File.Delete(graphFile);
				}
				catch (Exception e)
				{
					log.Debug("Error Deleting Acuals/Residuals Graph(file may not exist). Error information to follow:", e);
				}

			}
        }
        if (!SelGraph || (SelGraph && ResGraph))
        {

			string graphFile = Path.Combine(sPath, SeriesName + "Res" + ".png");
			// The residual-only image uses the residual range alone. Its maximum was raised to 1
			// if it was 0.
			if (mvarModelp[5] > 0)
			{
				log.Debug("Enter Residuals Graph.");
				chart.Titles[SeriesName].Text = " Residuals - " + (seriesActuals.Name);

				GraphDisableSeries(chart);

				chart.Series["Residuals"].Enabled = true;
				chart.Series["Residuals"].IsVisibleInLegend = true;
				chart.ChartAreas[0].AxisY.Minimum = MinRes;
				chart.ChartAreas[0].AxisY.Maximum = MaxRes;
				chart.ChartAreas[0].AxisX.Crossing = 0;
				chart.ChartAreas[0].AxisY.Crossing = 0;

				chart.ChartAreas[0].AxisY.LabelStyle.Format = "N";    
				chart.ChartAreas[0].AxisX.IsMarksNextToAxis = true;
				chart.ChartAreas[0].AxisY.IsMarksNextToAxis = true;
				chart.Invalidate();

				chart.SaveImage(graphFile, ChartImageFormat.Png);
				log.Debug("Exit Residuals Graph.");
			}
			else
			{
				log.Debug("Delete Acuals/Residuals Graph file.");
				try
				{
					File.Delete(graphFile);
				}
				catch (Exception e)
				{
					log.Debug("Error Deleting Acuals/Residuals Graph(file may not exist). Error information to follow:", e);
				}

			}
        }

        // The chart and the fonts given to it are released, and the reference is dropped so the
        // next call builds a fresh chart.
        seriesActuals = null;
        cht_title.Font.Dispose();
        tm_name.Font.Dispose();
        chartArea1.AxisX.LabelStyle.Font.Dispose();
        chartArea1.AxisY.LabelStyle.Font.Dispose();
        chart.Dispose();
        chart = null;
    }

    /*  Helper functions to render the graphs */ 
    // read the custom configuration file for the graphs...

    public void ReadChartConfig()
    {
        // read the chart config file
        string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        // The document is loaded and then discarded, so SYRINEXChartConfig is not filled here.
        // Load throws if the file is missing or is not well-formed XML. With XmlResolver set to
        // null, no external resources are fetched while parsing.
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(appPath + "\\AFSCHART.CONFIG");

        doc = null;

    }
    
    /// <summary>
    /// Labels read "period/year", so Seasonality 1 gives "0/Y". Each label restarts the conversion
    /// from the first observation, so the work grows with the square of iObservations. Labels must
    /// hold at least iObservations entries.
    /// </summary>
    private void MakeLabels(int iBegyear, int iBegPeriod, int Seasonality, int iObservations, string[] Labels)
    {
        
        int i;
        int Years = 0, Periods = 0;

        for (i = 0; i < iObservations; i++)
        {
            ConvertObservationToYearPeriod(iBegyear, iBegPeriod, Seasonality, (i + 1), out Years, out Periods);
            Labels[i] = Periods.ToString() +  "/" + Years.ToString();
        }
    }

    /// <summary>
    /// Disables and hides every series, including the actuals, so that the caller can enable
    /// exactly the set it wants.
    /// </summary>
    private void GraphDisableSeries(Chart chart)
    {
        foreach (var lSeries in chart.Series)
        {
            lSeries.Enabled = false;
            lSeries.IsVisibleInLegend = false;
        }
    }

    /// <summary>
    /// Labels actual points with one letter per intervention record. m steps through mvarXinterv
    /// five values at a time, up to mvarModelp[3]. Types 1 to 5 map to the letters in sIntvTypes,
    /// and other types are skipped. A record starting with 2 and 37 sets Points[36].Label to "L".
    /// An observation number beyond the plotted points makes the Points index throw.
    /// </summary>
    private void WriteInterventionLabels(Chart chart, string SeriesName)
    {

        string[] sIntvTypes = new string[] {"P" , "L", "S", "T", "D"};
        //(1 = Pulse, 2 = Level Shift, 3 = Seasonal Pulse, 4 = Trend Change, and 5 = Outlier)
        int DateRecord = 0;
        int iIntvRec = 0;
        int m;
        

        if (NoInterventions)
        {
            return;
        }

        if (mvarModelp[3] > 0)
        {
            chart.Series[SeriesName].IsValueShownAsLabel = false;
            for (m=0; m< mvarModelp[3] ; m = m + 5)
            {
                // Both values are converted to 0-based indexes: the type into sIntvTypes and the
                // observation into the points of the actuals series.
                iIntvRec = (int)mvarXinterv[m] - 1; 
                DateRecord = (int)mvarXinterv[m+1] - 1;

                if (iIntvRec >= 0 & iIntvRec <= 4)
                {
                        
                    chart.Series[SeriesName].Points[DateRecord].Label = sIntvTypes[iIntvRec];
                } 
                else 
                {
                    chart.Series[SeriesName].IsValueShownAsLabel = false; 
                }
            }
        } 
        else 
        {
            chart.Series[SeriesName].IsValueShownAsLabel = false; 
        }
    }
    
    /// <summary>
    /// PostPaint fires for many chart elements, and only chart areas get the watermark. The logo is
    /// loaded from disk on every paint and disposed right after. A missing logo file makes
    /// Image.FromFile throw while the image is being saved.
    /// </summary>
    private void chart_PostPaint(Object sender, ChartPaintEventArgs e)
	{
        // watermark
		if (sender is ChartArea)
		{
            Image img =  Image.FromFile(Path.Combine(sAppPath, sLogoFile));
            // Passes an alpha of 10, which gives an opacity of 10/256, about 4 percent. White
            // pixels become transparent, and the logo is drawn at 200 by 150 pixels.
            CreateWaterMark(img, 10, Color.White, 200, 150, e);
            img.Dispose();
		}
	}
  /// <summary>
  /// Draws the image centred in the plot area of the first chart area, at the given size, with
  /// pixels of the given colour made transparent and the whole image faded by alpha.
  /// </summary>
  public  void CreateWaterMark(System.Drawing.Image img,
       float alpha,
       System.Drawing.Color color,
       int width,
       int height,
       ChartPaintEventArgs e)
  {
    
    /**** remaps a color ****/
    System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
    System.Drawing.Imaging.ColorMap map0 = new System.Drawing.Imaging.ColorMap();

    // Pixels exactly matching the given colour are remapped to transparent before drawing.
    map0.OldColor = color;
    map0.NewColor = System.Drawing.Color.Transparent;

    System.Drawing.Imaging.ColorMap[] maps = new System.Drawing.Imaging.ColorMap[1];
    maps[0] = map0;

    attributes.SetRemapTable(maps);
    /************/

    /**** configures the picture ****/
    System.Drawing.Imaging.ColorMatrix cmat = new System.Drawing.Imaging.ColorMatrix();

    cmat[3, 3] = alpha / 256; // the watermark is opaque to the degree specified by alpha, out of 256

    attributes.SetColorMatrix(cmat);
    /************/

    /**** configures the size of the picture ****/
        double dViewMinX, dViewMaxX, dViewMinY, dViewMaxY;
		 
        // get current viewports
        dViewMinX = chart.ChartAreas[0].AxisX.Minimum;
        dViewMaxX = chart.ChartAreas[0].AxisX.Maximum;
        dViewMinY = chart.ChartAreas[0].AxisY.Minimum;
        dViewMaxY = chart.ChartAreas[0].AxisY.Maximum;

        // convert to relative coordinates for the rectangle
        float x1 = (float)e.ChartGraphics.GetPositionFromAxis("Default", AxisName.X, dViewMinX);
        float x2 = (float)e.ChartGraphics.GetPositionFromAxis("Default", AxisName.X, dViewMaxX);
        float y1 = (float)e.ChartGraphics.GetPositionFromAxis("Default", AxisName.Y, dViewMinY);
        float y2 = (float)e.ChartGraphics.GetPositionFromAxis("Default", AxisName.Y, dViewMaxY);

        // The top edge comes from y2, because the axis maximum has the smaller vertical position.
        // Axis positions are relative coordinates, so the next line turns the rectangle into
        // pixels.
        RectangleF tmprect = new RectangleF(x1, y2, x2 - x1, y1 - y2);
        
		tmprect = e.ChartGraphics.GetAbsoluteRectangle(tmprect);

	{
	
        // The destination is centred on the plot area. A plot area at 100,50 of size 600 by 400
        // has its middle at 400,250, which gives a 200 by 150 destination at 300,175.
        System.Drawing.Rectangle crop = new System.Drawing.Rectangle((int)tmprect.X, (int)tmprect.Y, (int)tmprect.Width, (int)tmprect.Height);
     
        double midx = crop.X + 0.5 * crop.Width;
        double midy = crop.Y + 0.5 * crop.Height;

        System.Drawing.Rectangle dest = new System.Drawing.Rectangle(
           (int)(midx - 0.5 * width),
           (int)(midy - 0.5 * height),
           width,
           height
        );
        /************/

        e.ChartGraphics.Graphics.DrawImage(
            img,
            dest,
            0,
            0,
            img.Width,
            img.Height,
               GraphicsUnit.Pixel,
               attributes);
        // The attributes are disposed after drawing. The image itself belongs to the caller, which
        // disposes it.
        attributes.Dispose();
	}
    }

}
}
