/*
 * Turns picture files chosen by the user into 16-bit colour frames, 64 wide by 128 high, and feeds
 * them with their settings to the connected device through NavigationViewModel's connection list.
 * PageCmd_Execute with OPEN builds PicList from the saved picture list, keeps an "add" tile last,
 * starts the page thread once through PageThreadInit(30), sets mre and enables the page; CLOSE
 * resets mre. Choosing a file through the add tile runs AddPic, which decodes every frame through
 * SplitPic, stores the frames in PicData, works out the 60-byte packet counts, assigns a uid and
 * queues a frame-check command. PageThread_Proc queues the picture header from that shared state,
 * and Pic_SendData sends one slice of a frame per call. IsPicTrans lowers MainWindowViewModel's
 * EnabledLevel while a transfer or deletion is under way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RenraDex.Keyboard.MOON65;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// Single shared view model reached through Instance; the picture settings it edits live in
    /// NavigationViewModel.Instance.monitor and picListIO, not in its own fields.
    /// </summary>
    public class MM_PicViewModel : Helpers.ViewModelBase
    {

        private static MM_PicViewModel instance;
        /// <summary>
        /// Created lazily on first read; the setter can replace the shared instance, and every
        /// later read then returns the replacement.
        /// </summary>
        public static MM_PicViewModel Instance
        {
            get { if (instance == null) instance = new MM_PicViewModel(); return instance; }
            set { instance = value; }
        }

        /*Setting*/
        public byte IsFixed
        {
            get { return NavigationViewModel.Instance.monitor.pic_cfg.is_fixed; }
            set 
            { 
                // Writes through to monitor.pic_cfg and bumps MixMonitorViewModel.newTaskID only
                // when the value differs, so rebinding the same value leaves newTaskID untouched.
                if(NavigationViewModel.Instance.monitor.pic_cfg.is_fixed!=value)
                {
                    NavigationViewModel.Instance.monitor.pic_cfg.is_fixed=value;
                    MixMonitorViewModel.Instance.newTaskID ++; 
                }
            }
        }
        public byte LoopDelay
        {
            get { return NavigationViewModel.Instance.monitor.pic_cfg.loop_delay; }
            set 
            {
                // Same change-only write-through as IsFixed, applied to pic_cfg.loop_delay.
                if(NavigationViewModel.Instance.monitor.pic_cfg.loop_delay!=value)
                {
                    NavigationViewModel.Instance.monitor.pic_cfg.loop_delay=value;
                    MixMonitorViewModel.Instance.newTaskID ++; 
                }
            }
        }
        
        /// <summary>
        /// Converted frames of the most recent picture, one RGB565 byte array per frame (16384
        /// bytes each at 64 by 128); Pic_SendData slices these into packets.
        /// </summary>
        private byte[][] PicData_field;
        public byte[][] PicData
        {
            get { return PicData_field; }
            set { PicData_field = value; }
        }

        /// <summary>
        /// Frame count of the last picture SplitPic decoded; Pic_SendCMD sends it as a low byte and
        /// a high byte.
        /// </summary>
        private int PicCnt_field;
        public int PicCnt
        {
            get { return PicCnt_field; }
            set { PicCnt_field = value; Notify("PicCnt"); }
        }

        private int CurPicCnt_field;
        public int CurPicCnt
        {
            get { return CurPicCnt_field; }
            set { CurPicCnt_field = value; Notify("CurPicCnt"); }
        }

        /// <summary>
        /// Packets per frame: frame length / 60, plus one when there is a remainder. For a
        /// 16384-byte frame, 16384 / 60 = 273 remainder 4, so 274 packets.
        /// </summary>
        private ushort PerPicPackCnt_field;
        public ushort PerPicPackCnt
        {
            get { return PerPicPackCnt_field; }
            set { PerPicPackCnt_field = value; }
        }

        /// <summary>
        /// Byte count of the last packet; 0 means the last packet is a full 60. It fits in a byte
        /// because it is a remainder of 60.
        /// </summary>
        private byte RemainDataSize_field;
        public byte RemainDataSize
        {
            get { return RemainDataSize_field; }
            set { RemainDataSize_field = value; }
        }

        /// <summary>
        /// 1 for a GIF and 0 for other types, filled through SplitPic's out parameter in AddPic.
        /// </summary>
        private byte PicType_field;
        public byte PicType
        {
            get { return PicType_field; }
            set { PicType_field = value; }
        }

        /// <summary>
        /// Uid of the picture being added, from GetOldPicUid; sent low byte first in header bytes
        /// 10 and 11.
        /// </summary>
        private ushort PicUID_field;
        public ushort PicUID
        {
            get { return PicUID_field; }
            set { PicUID_field = value; }
        }

        /// <summary>
        /// Delay in milliseconds from GIF_GetDelay, 0 for other types; header bytes 12 and 13 carry
        /// it low byte first.
        /// </summary>
        private int GifDelay_field;
        public int GifDelay
        {
            get { return GifDelay_field; }
            set { GifDelay_field = value; }
        }

        /// <summary>
        /// Header flags sent by PageThread_Proc: AddPic sets IsHead to 1, and sets IsEnd to 1 only
        /// for a single-frame picture.
        /// </summary>
        private byte IsHead_field;
        public byte IsHead
        {
            get { return IsHead_field; }
            set { IsHead_field = value; }
        }

        private byte IsEnd_field;
        public byte IsEnd
        {
            get { return IsEnd_field; }
            set { IsEnd_field = value; }
        }
        private ImageSource Ims_field;
        public ImageSource Ims
        {
            get { return Ims_field; }
            set { Ims_field = value; Notify("Ims"); }
        }
        /// <summary>
        /// Values are the decimal text of a file's first two bytes joined together, as
        /// CheckTextFile builds it; bytes 66 and 77 give "6677", which parses to BMP. VALIDFILE is
        /// what CheckTextFile returns when parsing throws.
        /// </summary>
        public enum FileExtension
        {
            BMP = 6677, JPG = 255216, GIF = 7173, PNG = 13780, VALIDFILE = 9999999
        };
        /// <summary>
        /// Tiles shown on the page; the add tile (path "add") stays last, and every picture tile is
        /// inserted at Count - 1, just before it.
        /// </summary>
        private ObservableCollection<PicData> PicList_field;
        public ObservableCollection<PicData> PicList
        {
            get { return PicList_field; }
            set { PicList_field = value; Notify("PicList"); }
        }

        /// <summary>
        /// Running GIF canvas in B, G, R, A order: SplitPic resets it to null for each GIF, the
        /// first frame seeds it, and GifARGB888_to_RGB565 overwrites it with each composited frame.
        /// </summary>
        private byte[] origin_0;

        private bool IsPicTrans_field = false;
        public bool IsPicTrans
        {
            get { return IsPicTrans_field; }
            set
            {
                // Each assignment moves EnabledLevel by one even when the value is unchanged, so
                // every true must be matched by exactly one false to bring the level back.
                IsPicTrans_field = value;
                if (IsPicTrans_field)
                {
                    MainWindowViewModel.Instance.EnabledLevel--;
                }
                else
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                Notify("IsPicTrans");
            }
        }

        private bool isNaviEnabled = true;
        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set { isNaviEnabled = value; Notify("IsNaviEnabled"); }
        }

        /// <summary>
        /// Page load reuses the OPEN path, so loading builds the list and starts the page thread.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Clearing here makes the next OPEN rebuild PicList from picListIO, because the rebuild
        /// only runs on an empty list.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            PicList.Clear();
        }
        public override void PageCmd_Execute(object parameter)
        {

            // The string is parsed case-insensitively, so "open" matches OPEN; a name that matches
            // no MixMonitorPageCmd member makes Enum.Parse throw ArgumentException.
            switch (((MixMonitorPageCmd)Enum.Parse(typeof(MixMonitorPageCmd), (string)parameter, true)))
            {
                case MixMonitorPageCmd.OPEN:
                    NavigationViewModel.Instance.MM_Mode = (byte)2;
                    MixMonitorViewModel.Instance.newTaskID++;
                    // The list is built only when it is empty, so reopening without an unload
                    // keeps the existing tiles and their handlers.
                    if (PicList.Count == 0)
                    {
                        // The add tile carries uid 666 and path "add"; its PropertyChanged fires
                        // AddPic, while picture tiles fire PicDel.
                        PicData pd1 = new PicData(666, System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri("add3.png", UriKind.Relative)), 0, 0, "add", true);
                        pd1.PropertyChanged += this.AddPic;
                        PicList.Add(pd1);
                        //从文件list读取
                        if (NavigationViewModel.Instance.picListIO.pic!=null&&NavigationViewModel.Instance.picListIO.pic.Length!=0)
                        {
                            for (int i = 0; i < NavigationViewModel.Instance.picListIO.pic.Length; i++)
                            {
                                // An empty path or a missing file still yields a tile, with a null
                                // image, so the saved uid stays visible and can be deleted.
                                if (NavigationViewModel.Instance.picListIO.pic[i].path == "" || !File.Exists(NavigationViewModel.Instance.picListIO.pic[i].path))
                                {
                                    // Grid position comes from the current count: with only the
                                    // add tile present Count is 1, giving row 0, column 1.
                                    pd1 = new PicData(NavigationViewModel.Instance.picListIO.pic[i].uid, System.Windows.Media.Brushes.DarkViolet, null, PicList.Count / 3, PicList.Count % 3, NavigationViewModel.Instance.picListIO.pic[i].path, true);
                                }
                                else
                                {
                                    // The file is read fully into memory and decoded from a
                                    // MemoryStream, so the file is closed once the using block
                                    // ends.
                                    using (var reader = new BinaryReader(File.Open(NavigationViewModel.Instance.picListIO.pic[i].path, FileMode.Open)))
                                    {
                                        FileInfo fi = new FileInfo(NavigationViewModel.Instance.picListIO.pic[i].path);
                                        byte[] picBuf = reader.ReadBytes((int)fi.Length);
                                        reader.Close();
                                        BitmapImage CurIms = new BitmapImage();
                                        CurIms.BeginInit();
                                        CurIms.StreamSource = new MemoryStream(picBuf);
                                        CurIms.EndInit();
                                        CurIms.CacheOption = BitmapCacheOption.OnLoad;
                                        pd1 = new PicData(NavigationViewModel.Instance.picListIO.pic[i].uid, System.Windows.Media.Brushes.DarkViolet, CurIms, PicList.Count / 3, PicList.Count % 3, NavigationViewModel.Instance.picListIO.pic[i].path, true);
                                    }
                                }
                                pd1.PropertyChanged += this.PicDel;
                                // Inserting at Count - 1 keeps the add tile last.
                                PicList.Insert(PicList.Count - 1, pd1);
                            }
                        }
                    }
                    // The page thread is created only on the first OPEN, with argument 30.
                    if (tPage == null)
                    {
                        this.PageThreadInit(30); 
                    }
                    // mre is set on every OPEN and reset on CLOSE, and IsEnabled follows the same
                    // pairing.
                    mre.Set();
                    IsEnabled = true;
                    break;
                case MixMonitorPageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
            }
        }
        #region Function
        /// <summary>
        /// Detects the type from the file header, decodes every frame, converts each to Bgr32,
        /// optionally rotates it, scales it to col by row and converts it to big-endian RGB565, two
        /// bytes per pixel. The first frame becomes the Ims preview, and PicCnt is set to the frame
        /// count. isGif and GifDelay are zeroed first and set only on the GIF path; any other
        /// detected type returns null. A 64 by 128 frame gives 32768 BGRA bytes, then 16384 RGB565
        /// bytes.
        /// </summary>
        private byte[][] SplitPic(string spath, bool HV, int col, int row, bool falpha, out byte isGif)
        {
            ArrayList b = new ArrayList();
            isGif = 0;
            GifDelay = 0;
            FileExtension extType = CheckTextFile(spath);
            int i;
            switch (extType)
            {
                case FileExtension.BMP:
                    FileStream fs = new FileStream(spath, FileMode.Open);
                    BmpBitmapDecoder dec = new BmpBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    byte[][] picFrameByte = new byte[dec.Frames.Count][];
                    byte[][] RGB565x2 = new byte[dec.Frames.Count][];
                    for (i = 0; i < dec.Frames.Count; i++)
                    {
                        // ToBitmap copies the Bgr32 pixels into a GDI+ bitmap so that RotateFlip
                        // and the scaling constructor can be used.
                        Bitmap bitmap = ToBitmap(new FormatConvertedBitmap(dec.Frames[i], System.Windows.Media.PixelFormats.Bgr32, null, 0));
                        // With HV true the frame is turned 90 degrees and mirrored before scaling,
                        // so the output is still col by row.
                        if (HV)
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                        // The Bitmap(image, width, height) constructor scales to exactly col wide
                        // by row high, whatever the source aspect ratio.
                        bitmap = new Bitmap(bitmap, col, row);
                        if (i == 0)
                        {
                            SetPicPreview(bitmap);
                        }
                        // Channel 4 matches the 32-bit pixels of the scaled bitmap, giving col *
                        // row * 4 bytes in B, G, R, A order.
                        picFrameByte[i] = getByteStreamFromBitmap(col, row, 4, bitmap);
                        RGB565x2[i] = ARGB888_to_RGB565(picFrameByte[i], col, row);
                    }
                    this.PicCnt = dec.Frames.Count;
                    fs.Close();
                    return RGB565x2;
                case FileExtension.JPG:
                    FileStream fs3 = new FileStream(spath, FileMode.Open);
                    JpegBitmapDecoder dec3 = new JpegBitmapDecoder(fs3, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    byte[][] picFrameByte3 = new byte[dec3.Frames.Count][];
                    byte[][] RGB565x23 = new byte[dec3.Frames.Count][];
                    for (i = 0; i < dec3.Frames.Count; i++)
                    {
                        Bitmap bitmap = ToBitmap(new FormatConvertedBitmap(dec3.Frames[i], System.Windows.Media.PixelFormats.Bgr32, null, 0));
                        if (HV)
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                        bitmap = new Bitmap(bitmap, col, row);
                        if (i == 0)
                        {
                            SetPicPreview(bitmap);
                        }
                        picFrameByte3[i] = getByteStreamFromBitmap(col, row, 4, bitmap);
                        RGB565x23[i] = ARGB888_to_RGB565(picFrameByte3[i], col, row);
                    }
                    this.PicCnt = dec3.Frames.Count;
                    fs3.Close();
                    fs3.Dispose();
                    return RGB565x23;
                case FileExtension.PNG:
                    FileStream fs4 = new FileStream(spath, FileMode.Open);
                    PngBitmapDecoder dec4 = new PngBitmapDecoder(fs4, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    byte[][] picFrameByte4 = new byte[dec4.Frames.Count][];
                    byte[][] RGB565x24 = new byte[dec4.Frames.Count][];
                    for (i = 0; i < dec4.Frames.Count; i++)
                    {
                        Bitmap bitmap = ToBitmap(new FormatConvertedBitmap(dec4.Frames[i], System.Windows.Media.PixelFormats.Bgr32, null, 0));
                        if (HV)
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                        bitmap = new Bitmap(bitmap, col, row);
                        if (i == 0)
                        {
                            SetPicPreview(bitmap);
                        }
                        picFrameByte4[i] = getByteStreamFromBitmap(col, row, 4, bitmap);
                        RGB565x24[i] = ARGB888_to_RGB565(picFrameByte4[i], col, row);
                    }
                    this.PicCnt = dec4.Frames.Count;
                    fs4.Close();
                    return RGB565x24;
                case FileExtension.GIF:
                    // The delay is read through GDI+ from the file before the WPF decoder opens
                    // it.
                    GifDelay = GIF_GetDelay(spath);
                    isGif = (byte)1;
                    FileStream fs2 = new FileStream(spath, FileMode.Open);
                    GifBitmapDecoder dec2 = new GifBitmapDecoder(fs2, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    byte[][] picFrameByte2 = new byte[dec2.Frames.Count][];
                    // Clearing origin_0 makes this GIF's first frame seed a fresh canvas instead
                    // of being blended onto the previous file's last frame.
                    origin_0 = null;
                    byte[][] RGB565x22 = new byte[dec2.Frames.Count][];
                    for (i = 0; i < dec2.Frames.Count; i++)
                    {
                        Bitmap bitmap = ToBitmap(new FormatConvertedBitmap(dec2.Frames[i], System.Windows.Media.PixelFormats.Bgr32, null, 0));
                        if (HV)
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                        bitmap = new Bitmap(bitmap, col, row);
                        if (i == 0)
                        {
                            SetPicPreview(bitmap);
                        }
                        picFrameByte2[i] = getByteStreamFromBitmap(col, row, 4, bitmap);
                        if (i > 0)
                        {
                            RGB565x22[i] = GifARGB888_to_RGB565(picFrameByte2[i], col, row);
                        }
                        else
                        {
                            RGB565x22[i] = GifARGB888_to_RGB565(picFrameByte2[i], col, row);
                        }
                    }
                    this.PicCnt = dec2.Frames.Count;
                    fs2.Close();
                    return RGB565x22;
            }
            return null;
        }
        private void Bitmap2ByteArrayForGetBytes(byte[] srcBuffer, int imageWidth, int imageHeigth, bool usepicture)
        {
            byte[,,] buffer = new byte[imageHeigth, imageWidth, 4];
            for (int i = 0; i < imageHeigth; i++)
            {
                for (int j = 0; j < imageWidth; j++)
                {
                    int Row = i * 4 * imageWidth + 4 * j;
                    byte blue = srcBuffer[Row];
                    byte green = srcBuffer[Row + 1];
                    byte red = srcBuffer[Row + 2];
                    byte alpha = srcBuffer[Row + 3];
                    buffer[i, j, 0] = red;
                    buffer[i, j, 1] = green;
                    buffer[i, j, 2] = blue;
                    buffer[i, j, 3] = alpha;
                }
            }
            if (usepicture)
            {
                System.Drawing.Bitmap palyLed = new Bitmap(imageWidth, imageHeigth);
                for (int j = 0; j < imageWidth; ++j)
                {
                    for (int i = 0; i < imageHeigth; ++i)
                    {
                        palyLed.SetPixel(j, i, System.Drawing.Color.FromArgb((int)buffer[i, j, 3], (int)buffer[i, j, 0], (int)buffer[i, j, 1], (int)buffer[i, j, 2]));
                    }
                }
            }
        }
        private void SetPicPreview(System.Drawing.Bitmap bitmap)
        {
            Ims = GetBitmapSource(bitmap);
        }
        /// <summary>
        /// Blends each pixel over white by its alpha, then packs it as RGB565 with the high byte
        /// first. Each channel becomes c * a / 255 + 255 - a, so a = 0 gives 255 (white) and a =
        /// 255 gives c. Opaque pure red (r 255, g 0, b 0) gives red bits 31 and zero green and
        /// blue, so 0xF800 and output bytes 0xF8, 0x00. The output is half the input length: four
        /// bytes per pixel become two.
        /// </summary>
        private byte[] ARGB888_to_RGB565(byte[] srcBuffer, int imageWidth, int imageHeigth)
        {
            byte[] disBuffer = new byte[srcBuffer.Length / 2];
            int addr = 0;
            for (int i = 0; i < imageHeigth; i++)
            {
                for (int j = 0; j < imageWidth; j++)
                {
                    int Row = i * 4 * imageWidth + 4 * j;
                    byte blue = srcBuffer[Row];
                    byte green = srcBuffer[Row + 1];
                    byte red = srcBuffer[Row + 2];
                    byte alpha = srcBuffer[Row + 3];
                    // Integer division runs before the shift, and since c * a / 255 is at most a,
                    // the blended value stays within 0 to 255, so the shifts leave 5, 6 and 5
                    // bits.
                    byte bluebits = (byte)(((blue * alpha / 255 + 255 - alpha)) >> 3);
                    byte greenbits = (byte)(((green * alpha / 255 + 255 - alpha)) >> 2);
                    byte redbits = (byte)(((red * alpha / 255 + 255 - alpha)) >> 3);
                    ushort rgb565 = (ushort)((redbits << 11) + (greenbits << 5) + bluebits);
                    // The high byte is written first, so the device receives each pixel
                    // big-endian.
                    byte rgb565Limit = (byte)(rgb565 >> 8);
                    byte rgb565Low = (byte)rgb565;
                    disBuffer[addr] = rgb565Limit;
                    disBuffer[addr + 1] = rgb565Low;
                    addr += 2;
                }
            }
            return disBuffer;
        }
        /// <summary>
        /// Composites each GIF frame onto the running canvas in origin_0 and converts the result to
        /// big-endian RGB565. Each channel is WithAlpha(canvas value, frame alpha, frame value),
        /// and the result is written back with alpha 255 so the next frame blends onto it. Unlike
        /// ARGB888_to_RGB565 there is no blend toward white.
        /// </summary>
        private byte[] GifARGB888_to_RGB565(byte[] srcBuffer, int imageWidth, int imageHeigth)
        {
            // The first call after SplitPic clears origin_0 copies the frame itself, so the first
            // frame is blended with itself.
            if (origin_0 == null)
                origin_0 = (byte[])srcBuffer.Clone();
            byte[] disBuffer = new byte[srcBuffer.Length / 2];
            int addr = 0;
            for (int i = 0; i < imageHeigth; i++)
            {
                for (int j = 0; j < imageWidth; j++)
                {
                    int Row = i * 4 * imageWidth + 4 * j;
                    byte b1 = srcBuffer[Row];
                    byte g1 = srcBuffer[Row + 1];
                    byte r1 = srcBuffer[Row + 2];
                    byte a = srcBuffer[Row + 3];
                    byte b0 = origin_0[Row];
                    byte g0 = origin_0[Row + 1];
                    byte r0 = origin_0[Row + 2];
                    byte b3 = WithAlpha(b0, a, b1);
                    byte g3 = WithAlpha(g0, a, g1);
                    byte r3 = WithAlpha(r0, a, r1);
                    origin_0[Row] = b3;
                    origin_0[Row + 1] = g3;
                    origin_0[Row + 2] = r3;
                    origin_0[Row + 3] = 255;
                    byte bluebits = (byte)(b3 >> 3);
                    byte greenbits = (byte)(g3 >> 2);
                    byte redbits = (byte)(r3 >> 3);
                    ushort rgb565 = (ushort)((redbits << 11) + (greenbits << 5) + bluebits);
                    byte rgb565Limit = (byte)(rgb565 >> 8);
                    byte rgb565Low = (byte)rgb565;
                    disBuffer[addr] = rgb565Limit;
                    disBuffer[addr + 1] = rgb565Low;
                    addr += 2;
                }
            }
            return disBuffer;
        }
        /// <summary>
        /// Encodes the GDI+ bitmap as PNG in memory and decodes it back as a WPF BitmapFrame for
        /// binding to Ims.
        /// </summary>
        public static BitmapSource GetBitmapSource(System.Drawing.Bitmap bmp)
        {
            BitmapFrame bitmapFrame = null;
            using (MemoryStream mStream = new MemoryStream())
            {
                bmp.Save(mStream, System.Drawing.Imaging.ImageFormat.Png);
                // decoders are lazy so we have to set caching. Otherwise the disposed stream would be accessed
                bitmapFrame = BitmapFrame.Create(mStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            return bitmapFrame;
        }
        /// <summary>
        /// Draws the whole input into a new targetWidth by targetHeight bitmap with default
        /// interpolation; any exception shows a message box and returns null.
        /// </summary>
        public Bitmap Resize(Bitmap input, int targetWidth, int targetHeight)
        {
            try
            {
                Bitmap output = new Bitmap(targetWidth, targetHeight);
                Graphics gfx = Graphics.FromImage(output);
                gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                gfx.DrawImage(input, new Rectangle(0, 0, targetWidth, targetHeight), new Rectangle(0, 0, input.Width, input.Height), GraphicsUnit.Pixel);
                gfx.Dispose();

                return output;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("load image failed:" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Copies the locked rows, then drops the stride padding at the end of each row, returning
        /// width * height * channel tightly packed bytes. channel must match img's bytes per pixel,
        /// and width and height must fit inside img. For example, width 5 at 3 bytes per pixel has
        /// 15 data bytes per row, a stride of 16 and padding 1.
        /// </summary>
        public static byte[] getByteStreamFromBitmap(int width, int height, int channel, Bitmap img)
        {
            byte[] dst = new byte[width * height * channel];
            BitmapData bmpData = img.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, img.PixelFormat); //将Bitmap锁定到系统内存中,获得BitmapData
            int i, j, padding;

            int offset = bmpData.Stride;
            // Stride can exceed the pixel bytes because GDI+ pads each row to a multiple of four
            // bytes.
            padding = offset - width * channel;
            int scanBytes = offset * height;             //图片像素总共占用的字节数 

            byte[] srcBuf = new byte[scanBytes];             //为图片数据分配内存
            Marshal.Copy(bmpData.Scan0, srcBuf, 0, srcBuf.Length);        //将图片数据拷贝到srcBuf中
            img.UnlockBits(bmpData);                    //解锁内存区域

            int k = 0;
            int idx = 0;
            for (int r = 0; r < height; ++r)
            {
                for (j = 0; j < width * channel; ++j)
                {
                    dst[k++] = srcBuf[idx++];
                }
                // Skipping the padding keeps the rows in dst contiguous.
                idx += padding;
            }
            return dst;
        }
        /// <summary>  
        /// 通过文件头判断文件类型  
        /// </summary>  
        /// <param name="fileName"></param>  
        /// <returns>文件类型</returns>  
        public static FileExtension CheckTextFile(string fileName)
        {
            //在指定路径下打开文件流  
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            // Reads exactly two bytes; a file shorter than that makes ReadByte throw, and the
            // exception is rethrown after the finally block closes the stream.
            BinaryReader br = new BinaryReader(fs);
            string fileType = string.Empty;
            try
            {
                //读一个字节  
                byte data = br.ReadByte();
                // Each byte is appended as decimal text with no separator, so bytes 255 and 216
                // form "255216".
                fileType += data.ToString();
                //再读一个字节  
                data = br.ReadByte();
                fileType += data.ToString();
                FileExtension fe;
                try
                {
                    // The string is all digits, so Enum.Parse returns that number as a
                    // FileExtension even when no member has it; SplitPic's switch then matches no
                    // case and returns null.
                    fe = (FileExtension)Enum.Parse(typeof(FileExtension), fileType);

                }
                catch
                {
                    fe = FileExtension.VALIDFILE;
                }
                return fe;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                    br.Close();
                    br.Dispose();
                }
            }
        }
        /// <summary>
        /// Mixes background fb with foreground fs by an alpha from 0 to 255 using a piecewise
        /// formula: alpha 0 keeps fb, up to 127 gives fb - fb/alpha + fs/alpha, and above 127 gives
        /// fb/alpha + fs - fs/alpha. For fb 100, fs 200 and alpha 255 the result is about 0.39 +
        /// 200 - 0.78 = 199.6, truncated to 199; alpha 1 returns exactly fs.
        /// </summary>
        private byte WithAlpha(float fb, float alpha, float fs)
        {
            float f = (float)0.0f;

            if (alpha == 0)
            {
                f = fb;
            }
            else if (alpha <= 127)
            {
                f = (float)(fb - fb / alpha + fs / alpha);
            }
            else if (alpha > 127)
            {
                f = (float)(fb / alpha + fs - fs / alpha);
            }
            // The cast truncates toward zero.
            return (byte)f;
        }
        /// <summary>
        /// Returns one more than the largest saved uid among the first picCount entries of
        /// picListIO, or 1 when picCount is 0. Entries holding 65535 are skipped and each shows a
        /// message box. Saved uids 3 and 7 give 8.
        /// </summary>
        private ushort GetOldPicUid()
        {
            ushort newPicUid = 0;
            if (NavigationViewModel.Instance.picListIO.picCount != 0)
            {
                for (int i = 0; i < NavigationViewModel.Instance.picListIO.picCount; i++)
                {
                    if (NavigationViewModel.Instance.picListIO.pic[i].uid != 65535)
                    {
                        if (newPicUid < NavigationViewModel.Instance.picListIO.pic[i].uid)
                        {
                            newPicUid = NavigationViewModel.Instance.picListIO.pic[i].uid;
                        }
                    }
                    else
                    {
                        MessageBox.Show("uid上溢");
                    }
                }
            }
            else
            {
                return 1;
            }
            return (ushort)(newPicUid + 1);
        }
        /// <summary>
        /// Runs when the add tile raises PropertyChanged. It opens a file dialog, converts the
        /// chosen file to 64 by 128 RGB565 frames, works out packet counts and header flags,
        /// assigns a uid, adds a tile before the add tile and queues MONITOR_PIC_FRAME_CHECK
        /// carrying PicCnt. Cancelling the dialog changes nothing.
        /// </summary>
        private void AddPic(object sender, PropertyChangedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            ofd.Filter = "jpg文件(*.jpg)|*jpg|png 文件(*.png)|*.png|gif(*.gif)|*.gif" +
                    "|bmp(*.bmp)|*.bmp" +
                    "|所有文件(*.*)|*.*";
            if (ofd.ShowDialog() == true)
            {
                // IsPicTrans is raised before conversion, and this method lowers it again only
                // when SplitPic returns null.
                IsPicTrans = true;
                // HV false and 64 by 128 fix the orientation and frame size; the out argument
                // writes straight into PicType_field, so PicType becomes 1 for a GIF and 0
                // otherwise.
                this.PicData = SplitPic(ofd.FileName, false, 64, 128, false, out this.PicType_field);
                if (this.PicData == null)
                {
                    IsPicTrans = false;
                    return;
                }
                // The frame length is checked against 128 * 64 * 2 = 16384 bytes; a mismatch only
                // shows a message and processing carries on.
                if (this.PicData[0].Length % (128 * 64 * 2) != 0)
                {
                    MessageBox.Show("传入数据与正常单张完整图不符");
                }
                // Counts are taken from frame 0; every frame has the same length because all are
                // scaled to one size. 16384 / 60 is 273 with remainder 4, so PerPicPackCnt ends at
                // 274 after the increment below.
                PerPicPackCnt = (ushort)(this.PicData[0].Length / 60);
                RemainDataSize = (byte)(this.PicData[0].Length % 60);
                IsHead = 1;
                if (PicCnt == 1)
                {
                    IsEnd = 1;
                }
                else
                {
                    IsEnd = 0;
                }
                CurPicCnt = 0;
                if (RemainDataSize != 0)
                    PerPicPackCnt++;
                // The uid comes from the saved list in picListIO, not from PicList.
                PicUID = GetOldPicUid();
                // The file is read again in full for the tile thumbnail, separately from the
                // scaled frames.
                using (var reader = new BinaryReader(File.Open(ofd.FileName, FileMode.Open)))
                {
                    FileInfo fi = new FileInfo(ofd.FileName);
                    byte[] picBuf = reader.ReadBytes((int)fi.Length);
                    reader.Close();
                    BitmapImage CurIms = new BitmapImage();
                    CurIms.BeginInit();
                    CurIms.StreamSource = new MemoryStream(picBuf);
                    CurIms.EndInit();
                    CurIms.CacheOption = BitmapCacheOption.OnLoad;
                    // New tiles get row 0, column 0 rather than the count-based position used when
                    // PageCmd_Execute rebuilds the list.
                    PicData pd1 = new PicData(PicUID, System.Windows.Media.Brushes.DarkViolet, CurIms, 0, 0, ofd.FileName, true);
                    pd1.PropertyChanged += this.PicDel;
                    PicList.Insert(PicList.Count - 1, pd1);// conflict with add button in list
                }

                //增对Pic设置的一系列操作
                Pic_SendCMD(MASTER_CMD.MONITOR_PIC_FRAME_CHECK);
            }
        }
        /// <summary>
        /// Runs when a picture tile raises PropertyChanged, so the sender must be a PicData. After
        /// a Yes answer it queues command 23 with the tile's uid in bytes 10 and 11, low byte
        /// first, when a device is connected, removes the tile in either case, then sleeps the
        /// calling thread for one second.
        /// </summary>
        public void PicDel(object sender, PropertyChangedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("确认要删除这张图片吗?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                IsPicTrans = true;
                // A conn_index of -1 means no connection; the tile is still removed locally.
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 32;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 23;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(sender as PicData).PicUID;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)((sender as PicData).PicUID >> 8);
                    // writeAddr moves on one row and wraps modulo 512, so the queue rows are
                    // reused as a ring.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
                PicList.Remove((sender as PicData));
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Queues one header row per call from the shared fields that AddPic sets: command 19 in
        /// byte 1, then PicType, IsHead, IsEnd, PerPicPackCnt low and high, RemainDataSize, PicUID
        /// low and high and GifDelay low and high in bytes 4 to 13. Nothing is queued without a
        /// connection.
        /// </summary>
        public override void PageThread_Proc()
        {

            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 32;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 19;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = PicType;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = IsHead;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = IsEnd;
                // PerPicPackCnt and the other 16-bit values are split low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(PerPicPackCnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(PerPicPackCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RemainDataSize;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(PicUID);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(PicUID >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)GifDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(GifDelay >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Fills picDev.sendBuf with 32, then pack_cnt low and high, then the slice of frame
        /// picPackIndex that starts at pack_cnt * 60, and passes the buffer to IAP_SendData. Every
        /// packet but the last carries 60 bytes; the last carries RemainDataSize bytes, or 60 when
        /// that is 0. With 274 packets and remainder 4, pack 272 copies bytes 16320 to 16379 and
        /// pack 273 copies 16380 to 16383. Buffer bytes past the copied slice keep their earlier
        /// contents.
        /// </summary>
        public void Pic_SendData(int picPackIndex, int pack_cnt)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[0] = 32;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[1] = (byte)pack_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[2] = (byte)(pack_cnt >> 8);
                int k = 3;
                // Any index below the last one is a full packet.
                if (pack_cnt < PerPicPackCnt - 1)
                {
                    for (int j = pack_cnt * 60; j < pack_cnt * 60 + 60; j++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[k] = PicData[picPackIndex][j];
                        k++;
                    }
                }
                else if (RemainDataSize == 0)
                {
                    for (int j = pack_cnt * 60; j < pack_cnt * 60 + 60; j++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[k] = PicData[picPackIndex][j];
                        k++;
                    }
                }
                else
                {
                    for (int j = pack_cnt * 60; j < pack_cnt * 60 + RemainDataSize; j++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[k] = PicData[picPackIndex][j];
                        k++;
                    }
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.IAP_SendData(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf);
            }
        }
        /// <summary>
        /// Queues one row carrying command m in byte 1 and PicCnt in bytes 2 and 3, low byte first;
        /// nothing is queued without a connection.
        /// </summary>
        public void Pic_SendCMD(MASTER_CMD m)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 32;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)m;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PicCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(PicCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Reads the frame delay through GDI+ property 0x5100, which is stored in hundredths of a
        /// second, and returns it in milliseconds. A single-frame image returns 0. The loop stops
        /// at the first frame that has the property and reads that frame's four-byte entry, so a
        /// stored value of 5 gives 50. Results above 65535 are clamped to fit the ushort.
        /// </summary>
        public ushort GIF_GetDelay(string sfile)
        {
            Image img = Image.FromFile(sfile);
            FrameDimension объектFrameDimension = new FrameDimension(img.FrameDimensionsList[0]);
            int frameCount = img.GetFrameCount(объектFrameDimension);
            if (frameCount <= 1)
            {
                img.Dispose();
                return 0;
            }
            int time = 0;
            bool finish = false;
            for (int i = 0; i < frameCount; i++)
            {
                if (finish)
                    break;
                img.SelectActiveFrame(объектFrameDimension, i);
                for (int j = 0; j < img.PropertyIdList.Length; j++)
                {
                    if ((int)img.PropertyIdList.GetValue(j) == 0x5100)
                    {
                        PropertyItem objPropertyItem = (PropertyItem)img.PropertyItems.GetValue(j);
                        // Entries are 4 bytes per frame, so frame i starts at offset i * 4;
                        // BitConverter reads them in the machine's byte order.
                        time = BitConverter.ToInt32(new byte[] { objPropertyItem.Value[0 + i * 4], objPropertyItem.Value[1 + i * 4], objPropertyItem.Value[2 + i * 4], objPropertyItem.Value[3 + i * 4] }, 0) * 10;
                        finish = true;
                        break;
                    }
                }
            }
            img.Dispose();
            if (time > 65535)
                time = 65535;
            return (ushort)time;
        }
        /// <summary>
        /// Copies WPF pixels into a new 32-bit GDI+ bitmap of the same size, and a null source
        /// gives null. The copy writes width * 4 bytes per row straight to Scan0, which lines up
        /// because a 32-bit GDI+ row has no padding.
        /// </summary>
        public static Bitmap ToBitmap(BitmapSource source)
        {
            if (source == null)
                return null;
            Bitmap bitmap = new Bitmap(source.PixelWidth, source.PixelHeight);
            Rectangle rect = new Rectangle(0, 0, source.PixelWidth, source.PixelHeight);
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
            IntPtr iPtr = bitmapData.Scan0;
            byte[] bPixels = BitmapImageToByteArray(source);
            Marshal.Copy(bPixels, 0, iPtr, bPixels.Length);
            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }
        /// <summary>
        /// Returns height * width * 4 bytes in Bgr32 or Bgra32 layout; other formats are converted
        /// to Bgr32 first so that the stride of width * 4 holds.
        /// </summary>
        public static byte[] BitmapImageToByteArray(BitmapSource bmp)
        {

            int height = bmp.PixelHeight;
            int stride = bmp.PixelWidth * 4;
            byte[] pixels = new byte[height * stride];

            if (bmp.Format == PixelFormats.Bgr32 || bmp.Format == PixelFormats.Bgra32)
            {
                bmp.CopyPixels(pixels, stride, 0);
            }
            else
            {
                FormatConvertedBitmap conv = new FormatConvertedBitmap(bmp, PixelFormats.Bgr32, null, 0);
                conv.CopyPixels(pixels, stride, 0);

            }
            return pixels;
        }
        #endregion
    }
}
