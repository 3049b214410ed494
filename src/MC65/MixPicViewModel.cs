/*
 * Manages the picture tiles of a keyboard page and turns chosen image files into frames of 16-bit
 * pixels that can be queued to a connected device. A property change on the add tile opens a file
 * dialog, and the chosen file goes through FormatChange. FormatChange decodes each frame, scales
 * it to 64×128, previews the first frame in Ims and packs every frame as RGB565 with the high byte
 * first. The frames land in PicData, PicCnt holds the frame count, and the packet sizing fields
 * are taken from the first frame's length. Command, configuration, header and delete records are
 * written as rows into the connected device's hidDev.sendBuf at writeAddr, which wraps at 512,
 * while Pic_SendData copies 60-byte slices of a frame into picDev.sendBuf and sends them.
 * IsPicTrans lowers and raises MainWindowViewModel.Instance.EnabledLevel around these operations.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RenraDex.Keyboard.MC65
{
    public class MixPicViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance. The Instance setter can replace
        /// it, and the next get returns whatever was stored.
        /// </summary>
        private static MixPicViewModel _MixPicViewModel;

        public MixPicViewModel()
        {
        }

        /// <summary>
        /// The first read creates the view model when the field is null. Later reads return that
        /// same object until a caller assigns a different one.
        /// </summary>
        public static MixPicViewModel Instance
        {
            get
            {
                if (_MixPicViewModel == null)
                {
                    _MixPicViewModel = new MixPicViewModel();
                }
                return _MixPicViewModel;
            }
            set { _MixPicViewModel = value; }
        }

        /// <summary>
        /// Holds the frames produced by FormatChange, one array per frame with width × height × 2
        /// bytes of RGB565, high byte first. Pic_SendData slices these arrays into packets.
        /// </summary>
        private byte[][] picData;

        public byte[][] PicData
        {
            get { return picData; }
            set { picData = value; }
        }

        /// <summary>
        /// Frame count of the last converted file. Pic_SendCMD sends it as a 16-bit value, low byte
        /// first, and it decides IsEnd.
        /// </summary>
        private int picCnt;

        public int PicCnt
        {
            get { return picCnt; }
            set { picCnt = value; SetProperty("PicCnt"); }
        }

        private int curPicCnt;

        public int CurPicCnt
        {
            get { return curPicCnt; }
            set { curPicCnt = value; SetProperty("CurPicCnt"); }
        }

        /// <summary>
        /// Number of 60-byte packets per frame, rounded up. A 16384-byte frame gives 16384 / 60 =
        /// 273 full packets plus a partial one, so 274.
        /// </summary>
        private ushort perPicPackCnt;

        public ushort PerPicPackCnt
        {
            get { return perPicPackCnt; }
            set { perPicPackCnt = value; }
        }

        /// <summary>
        /// Byte count of the final partial packet, or 0 when the frame length divides evenly by 60.
        /// For 16384 bytes it is 16384 − 273 × 60 = 4. A remainder of 60 is at most 59, so it
        /// always fits in a byte.
        /// </summary>
        private byte remainDataSize;

        public byte RemainDataSize
        {
            get { return remainDataSize; }
            set { remainDataSize = value; }
        }

        /// <summary>
        /// Reads and writes is_fixed in NavigationViewModel.Instance.pic_cfg. A changed value is
        /// queued to the device at once through Pic_SendCFG, which reads it back through this
        /// getter. Assigning the current value sends nothing.
        /// </summary>
        public byte IsFixed
        {
            get { return NavigationViewModel.Instance.pic_cfg.is_fixed; }
            set
            {
                if (NavigationViewModel.Instance.pic_cfg.is_fixed != value)
                {
                    NavigationViewModel.Instance.pic_cfg.is_fixed = value;
                    Pic_SendCFG();
                }
            }
        }

        /// <summary>
        /// Works like IsFixed but for loop_delay. Only a changed value triggers Pic_SendCFG, which
        /// sends both settings together.
        /// </summary>
        public byte LoopDelay
        {
            get { return NavigationViewModel.Instance.pic_cfg.loop_delay; }
            set
            {
                if (NavigationViewModel.Instance.pic_cfg.loop_delay != value)
                {
                    NavigationViewModel.Instance.pic_cfg.loop_delay = value;
                    Pic_SendCFG();
                }
            }
        }

        /// <summary>
        /// Holds 0 for still images and 1 for GIFs. FormatChange assigns it through its out
        /// parameter, and PageThread_Proc sends it in byte 4 of the header record.
        /// </summary>
        private byte picType;

        public byte PicType
        {
            get { return picType; }
            set { picType = value; }
        }

        /// <summary>
        /// UID given to the most recently added picture by ListUidSort. It goes into header bytes
        /// 10 and 11, low byte first.
        /// </summary>
        private ushort picUID;

        public ushort PicUID
        {
            get { return picUID; }
            set { picUID = value; }
        }

        /// <summary>
        /// Frame delay in milliseconds from GIF_GetDelay. FormatChange resets it to 0 for non-GIF
        /// files, so a still image never carries a previous GIF's delay.
        /// </summary>
        private int gifDelay;

        public int GifDelay
        {
            get { return gifDelay; }
            set { gifDelay = value; }
        }

        /// <summary>
        /// Pd_PropertyChanged sets this to 1 for each newly added file. It travels in header byte
        /// 5.
        /// </summary>
        private byte isHead;

        public byte IsHead
        {
            get { return isHead; }
            set { isHead = value; }
        }

        /// <summary>
        /// Set to 1 only when the added file has a single frame, and to 0 otherwise. It travels in
        /// header byte 6.
        /// </summary>
        private byte isEnd;

        public byte IsEnd
        {
            get { return isEnd; }
            set { isEnd = value; }
        }

        /// <summary>
        /// Preview of the first frame of the last converted file, assigned through RefreshBitmap.
        /// </summary>
        private ImageSource ims;

        public ImageSource Ims
        {
            get { return ims; }
            set { ims = value; SetProperty("图片到16比特"); }
        }

        /// <summary>
        /// Tiles shown on the page. The add tile stays the last element, and every picture tile is
        /// inserted just before it.
        /// </summary>
        private ObservableCollection<PicData> picList;

        public ObservableCollection<PicData> PicList
        {
            get { return picList; }
            set { picList = value; SetProperty("图片列表"); }
        }

        private bool isPicTrans;

        public bool IsPicTrans
        {
            get { return isPicTrans; }
            set
            {
                isPicTrans = value;
                // Every assignment moves EnabledLevel by one, even when the value does not change:
                // true lowers it and false raises it. Each true must therefore be matched by
                // exactly one false to bring the level back.
                if (isPicTrans)
                {
                    /// CODEREV: 图片传输启动
                    MainWindowViewModel.Instance.EnabledLevel -= 1;
                }
                else
                {
                    /// CODEREV: 图片传输完成
                    MainWindowViewModel.Instance.EnabledLevel += 1;
                }
                SetProperty("IsPicTrans");
            }
        }

        /// <summary>
        /// Running composite used while converting GIF frames. FormatChange nulls it before
        /// decoding a GIF, the first frame seeds it with a copy, and each frame is blended over it.
        /// </summary>
        private byte[] TempBuff;

        /// <summary>
        /// Loading the page takes the same path as the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Clearing the list on unload makes the next OPEN rebuild it from the saved entries,
        /// because OPEN only fills an empty list.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            PicList.Clear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively, so "Open" selects OPEN. A string
            // that names no member makes Enum.Parse throw, and a non-string parameter fails the
            // cast.
            switch ((MixPicPageCmd)Enum.Parse(typeof(MixPicPageCmd), (string)parameter, true))
            {
                case MixPicPageCmd.OPEN:
                    // Only an empty list is rebuilt, so repeated OPEN commands do not add
                    // duplicate tiles.
                    if (PicList.Count == 0)
                    {
                        // The first tile built is the add tile, with uid 666 and an image from an
                        // embedded resource. Its PropertyChanged is wired to the file-picking
                        // handler, not to PicDel.
                        PicData pd = new PicData(666, System.Windows.Media.Brushes.DarkViolet, new BitmapImage(new Uri(@"/RenraDex;Component/Keyboard/MC65/Image/P_YUN.jpg", UriKind.Relative)), 0, 0, "添加图片", true);
                        pd.PropertyChanged += Pd_PropertyChanged;
                        PicList.Add(pd);

                        // Each saved entry from picListIO becomes a tile inserted before the add
                        // tile. The fourth and fifth constructor arguments are the current count
                        // divided by 3 and modulo 3, so a count of 4 gives 1 and 1.
                        if (NavigationViewModel.Instance.picListIO.pic != null)
                        {
                            for (int i = 0; i < NavigationViewModel.Instance.picListIO.pic.Length; i++)
                            {
                                // An empty path or a missing file still yields a tile with the
                                // saved uid and path but no image, so the entry stays visible and
                                // can still be deleted.
                                if (NavigationViewModel.Instance.picListIO.pic[i].path == "" || !File.Exists(NavigationViewModel.Instance.picListIO.pic[i].path))
                                {
                                    pd = new PicData(NavigationViewModel.Instance.picListIO.pic[i].uid, System.Windows.Media.Brushes.DarkViolet, null, PicList.Count / 3, PicList.Count % 3, NavigationViewModel.Instance.picListIO.pic[i].path, true);
                                }
                                else
                                {
                                    // The whole file is read into memory and the image decodes
                                    // from a MemoryStream. The file handle is therefore released
                                    // when the using block ends.
                                    using (FileStream FileStreamReadXls = File.Open(NavigationViewModel.Instance.picListIO.pic[i].path, FileMode.Open, FileAccess.Read, FileShare.Read))
                                    {
                                        BinaryReader binReader = new BinaryReader(FileStreamReadXls);
                                        FileInfo f = new FileInfo(NavigationViewModel.Instance.picListIO.pic[i].path);
                                        byte[] bytes = binReader.ReadBytes((int)f.Length);
                                        binReader.Close();
                                        BitmapImage bimPic = new BitmapImage();
                                        bimPic.BeginInit();
                                        bimPic.StreamSource = new MemoryStream(bytes);
                                        bimPic.EndInit();
                                        bimPic.CacheOption = BitmapCacheOption.OnLoad;
                                        pd = new PicData(NavigationViewModel.Instance.picListIO.pic[i].uid, System.Windows.Media.Brushes.DarkViolet, bimPic, PicList.Count / 3, PicList.Count % 3, NavigationViewModel.Instance.picListIO.pic[i].path, true);
                                    }
                                }
                                // Saved picture tiles are wired to PicDel, so a property change on
                                // one of them offers to delete it.
                                pd.PropertyChanged += PicDel;
                                PicList.Insert(PicList.Count - 1, pd);
                            }
                        }
                    }
                    // The page thread is initialised with 30 only while tPage is still null. Later
                    // OPEN commands reuse the existing thread.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    IsEnabled = true;
                    break;
                // SUB_CLOSE re-enables navigation only while a sub page is current. SUB_CLOSE_OVER
                // then drops the page reference.
                case MixPicPageCmd.SUB_CLOSE:
                    if (CurPage != null && !IsNaviEnabled)
                    {
                        IsNaviEnabled = true;
                    }
                    break;
                case MixPicPageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    break;
            }
        }

        private bool isNaviEnabled = true;

        public bool IsNaviEnabled
        {
            get { return isNaviEnabled; }
            set { isNaviEnabled = value; SetProperty("IsNaviEnabled"); }
        }

        /// <summary>
        /// 图片转为JS车载数据
        /// </summary>
        private byte[][] FormatChange(string path, bool Rotate90, int PicWidth, int PicHeight, bool isDither, out byte picType)
        {
            // The file type comes from the file's first two bytes, not from its extension. BMP,
            // JPEG and PNG produce picType 0, GIF produces 1, and any other type returns null
            // without changing PicCnt. Each frame goes through the same steps: convert to Bgr32,
            // optionally rotate with Rotate90FlipX, scale to PicWidth×PicHeight, preview if it is
            // frame 0, read out as 4 bytes per pixel, then pack to 2 bytes per pixel. picType and
            // GifDelay are reset first so that still images report neither a GIF type nor a delay.
            picType = 0;
            GifDelay = 0;
            // CheckTextFile opens the file itself. Unrecognised or undefined values fall through
            // to the default branch.
            FileExtension fe = CheckTextFile(path);
            switch (fe)
            {
                // BMP frames are packed with the white-blending converter. PicCnt is set to the
                // decoder's frame count once all frames are done.
                case FileExtension.BMP:
                    {
                        FileStream bmpstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        BmpBitmapDecoder bbd = new BmpBitmapDecoder(bmpstream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        byte[][] data = new byte[bbd.Frames.Count][];
                        byte[][] mixdata = new byte[bbd.Frames.Count][];
                        for (int i = 0; i < bbd.Frames.Count; i++)
                        {
                            Bitmap Pic_Bitmap = ToBitmap(new FormatConvertedBitmap(bbd.Frames[i], PixelFormats.Bgr32, null, 0));
                            if (Rotate90)
                            {
                                Pic_Bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                            }
                            // The Bitmap constructor stretches the image to exactly
                            // PicWidth×PicHeight without keeping the aspect ratio, so a 128×128
                            // source becomes 64×128.
                            Pic_Bitmap = new Bitmap(Pic_Bitmap, PicWidth, PicHeight);
                            if (i == 0)
                            {
                                // Only the first frame updates the preview in Ims.
                                RefreshBitmap(Pic_Bitmap);
                            }
                            // getByteStreamFromBitmap returns tightly packed pixels in B, G, R, A
                            // byte order, which is the order both packing methods read.
                            data[i] = getByteStreamFromBitmap(PicWidth, PicHeight, 4, Pic_Bitmap);
                            mixdata[i] = ARGB888toMIX565(data[i], PicWidth, PicHeight);
                        }
                        PicCnt = bbd.Frames.Count;
                        bmpstream.Close();
                        bmpstream.Dispose();
                        return mixdata;
                    }
                // JPEG files take the same per-frame steps as BMP, only with a JPEG decoder.
                case FileExtension.JPG:
                    {
                        FileStream jpgstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        JpegBitmapDecoder bbd = new JpegBitmapDecoder(jpgstream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        byte[][] data = new byte[bbd.Frames.Count][];
                        byte[][] mixdata = new byte[bbd.Frames.Count][];
                        for (int i = 0; i < bbd.Frames.Count; i++)
                        {
                            Bitmap Pic_Bitmap = ToBitmap(new FormatConvertedBitmap(bbd.Frames[i], PixelFormats.Bgr32, null, 0));
                            if (Rotate90)
                            {
                                Pic_Bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                            }
                            Pic_Bitmap = new Bitmap(Pic_Bitmap, PicWidth, PicHeight);
                            if (i == 0)
                            {
                                RefreshBitmap(Pic_Bitmap);
                            }
                            data[i] = getByteStreamFromBitmap(PicWidth, PicHeight, 4, Pic_Bitmap);
                            mixdata[i] = ARGB888toMIX565(data[i], PicWidth, PicHeight);
                        }
                        PicCnt = bbd.Frames.Count;
                        jpgstream.Close();
                        jpgstream.Dispose();
                        return mixdata;
                    }
                // PNG files take the same per-frame steps as BMP, only with a PNG decoder.
                case FileExtension.PNG:
                    {
                        FileStream pngstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        PngBitmapDecoder pbd = new PngBitmapDecoder(pngstream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        byte[][] data = new byte[pbd.Frames.Count][];
                        byte[][] mixdata = new byte[pbd.Frames.Count][];
                        for (int i = 0; i < pbd.Frames.Count; i++)
                        {
                            Bitmap Pic_Bitmap = ToBitmap(new FormatConvertedBitmap(pbd.Frames[i], PixelFormats.Bgr32, null, 0));
                            if (Rotate90)
                            {
                                Pic_Bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                            }
                            Pic_Bitmap = new Bitmap(Pic_Bitmap, PicWidth, PicHeight);
                            if (i == 0)
                            {
                                RefreshBitmap(Pic_Bitmap);
                            }
                            data[i] = getByteStreamFromBitmap(PicWidth, PicHeight, 4, Pic_Bitmap);
                            mixdata[i] = ARGB888toMIX565(data[i], PicWidth, PicHeight);
                        }
                        PicCnt = pbd.Frames.Count;
                        pngstream.Close();
                        pngstream.Dispose();
                        return mixdata;
                    }
                // The GIF delay is read through GDI+ before decoding. TempBuff is cleared so the
                // composite starts from this file's first frame rather than from a previous GIF's
                // last frame.
                case FileExtension.GIF:
                    {
                        GifDelay = GIF_GetDelay(path);
                        picType = 1;
                        TempBuff = null;
                        FileStream gifstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                        GifBitmapDecoder gbd = new GifBitmapDecoder(gifstream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        byte[][] data = new byte[gbd.Frames.Count][];
                        byte[][] mixdata = new byte[gbd.Frames.Count][];
                        for (int i = 0; i < gbd.Frames.Count; i++)
                        {
                            Bitmap Pic_Bitmap = ToBitmap(new FormatConvertedBitmap(gbd.Frames[i], PixelFormats.Bgr32, null, 0));
                            if (Rotate90)
                            {
                                Pic_Bitmap.RotateFlip(RotateFlipType.Rotate90FlipX);
                            }
                            Pic_Bitmap = new Bitmap(Pic_Bitmap, PicWidth, PicHeight);
                            if (i == 0)
                            {
                                RefreshBitmap(Pic_Bitmap);
                            }
                            data[i] = getByteStreamFromBitmap(PicWidth, PicHeight, 4, Pic_Bitmap);
                            // Both branches call the compositing converter. Every frame, including
                            // the first, is therefore packed from the running composite in
                            // TempBuff.
                            if (i > 0)
                            {
                                mixdata[i] = ARGB888toMIX565_GifTranspa(data[i], PicWidth, PicHeight);
                            }
                            else
                            {
                                mixdata[i] = ARGB888toMIX565_GifTranspa(data[i], PicWidth, PicHeight);
                            }
                        }
                        PicCnt = gbd.Frames.Count;
                        gifstream.Close();
                        return mixdata;
                    }
                // Unknown types, including undefined numeric values from CheckTextFile, return
                // null. The caller treats null as a failed conversion.
                default:
                    return null;
            }
        }

        /// <summary>
        /// 内存字节流转Bitmap输出
        /// </summary>
        private void ShowPic(byte[] picData, int picWidth, int picHeight, bool isShow)
        {
            // Copies each BGRA pixel of a row-major width×height×4 stream into a [row, column,
            // channel] array in R, G, B, A order. For example, pixel (row 1, column 2) of a
            // 64-wide image starts at 1 × 4 × 64 + 4 × 2 = 264.
            byte[,,] picData1 = new byte[picHeight, picWidth, 4];
            for (int i = 0; i < picHeight; i++)
            {
                for (int j = 0; j < picWidth; j++)
                {
                    int j0 = ((i * 4) * picWidth) + (4 * j);
                    byte b = picData[j0];
                    byte g = picData[j0 + 1];
                    byte r = picData[j0 + 2];
                    byte a = picData[j0 + 3];
                    picData1[i, j, 0] = r;
                    picData1[i, j, 1] = g;
                    picData1[i, j, 2] = b;
                    picData1[i, j, 3] = a;
                }
            }
            // When isShow is set, every pixel is written into a new Bitmap with SetPixel. Alpha
            // moves back to the front because FromArgb takes alpha first.
            if (isShow)
            {
                Bitmap bm = new Bitmap(picWidth, picHeight);
                for (int j = 0; j < picWidth; j++)
                {
                    for (int i = 0; i < picHeight; i++)
                    {
                        bm.SetPixel(j, i, System.Drawing.Color.FromArgb(picData1[i, j, 3], picData1[i, j, 0], picData1[i, j, 1], picData1[i, j, 2]));
                    }
                }
            }
        }

        /// <summary>
        /// 刷新Bitmap
        /// </summary>
        private void RefreshBitmap(Bitmap Bitmap1)
        {
            // Goes through GetBitmapSource so that a GDI+ bitmap can be shown as a WPF
            // ImageSource.
            Ims = GetBitmapSource(Bitmap1);
        }

        /// <summary>
        /// ARGB888 To Mix565
        /// </summary>
        private byte[] ARGB888toMIX565(byte[] ARGB888, int width, int height)
        {
            // The output holds 2 bytes per pixel, half the size of the 4-byte input. Pixels are
            // walked row by row, so the output keeps the input's pixel order.
            byte[] Pic_16Bits = new byte[ARGB888.Length / 2];
            int z = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int j0 = (i * 4 * width) + (4 * j); //output width*height*4
                    byte b = ARGB888[j0];
                    byte g = ARGB888[j0 + 1];
                    byte r = ARGB888[j0 + 2];
                    byte a = ARGB888[j0 + 3];
                    // Each channel is blended over white by its alpha before truncation, using c ×
                    // a / 255 + (255 − a). So a = 0 gives 255 and a = 255 gives c unchanged. Red
                    // and blue keep their top 5 bits and green its top 6, packed as r << 11 | g <<
                    // 5 | b. For example, opaque pure red (r 255, g 0, b 0) becomes 31 << 11 =
                    // 0xF800.
                    byte _lsb = (byte)((b * a / 255 + (255 - a)) >> 3);
                    byte _cb = (byte)((g * a / 255 + (255 - a)) >> 2);
                    ushort pixel = (ushort)((((byte)((r * a / 255 + (255 - a)) >> 3)) << 11) + (_cb << 5) + _lsb);
                    // The high byte is stored first, so 0xF800 becomes the bytes 0xF8 then 0x00.
                    byte h = (byte)(pixel >> 8);
                    byte l = (byte)pixel;
                    Pic_16Bits[z] = h;
                    Pic_16Bits[z + 1] = l;
                    z += 2;
                }
            }
            return Pic_16Bits;
        }

        /// <summary>
        /// 上一帧叠加到下一帧算法扩充数组
        /// </summary>
        private byte[] ARGB888toMIX565_GifTranspa(byte[] ARGB888, int width, int height)
        {
            // The first call after FormatChange nulls TempBuff copies the incoming frame to seed
            // the composite. Later frames in the same GIF find the composite already in place.
            if (TempBuff == null)
            {
                TempBuff = (byte[])ARGB888.Clone();
            }
            byte[] Pic_16Bits = new byte[ARGB888.Length / 2];
            int z = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int j0 = (i * 4 * width) + (4 * j); //output width*height*4
                    byte origAB = ARGB888[j0];
                    byte origAG = ARGB888[j0 + 1];
                    byte origAR = ARGB888[j0 + 2];
                    byte origAA = ARGB888[j0 + 3];
                    byte origLB = TempBuff[j0];
                    byte origLG = TempBuff[j0 + 1];
                    byte origLR = TempBuff[j0 + 2];
                    // Each colour channel blends the current frame over the composite using the
                    // current frame's alpha, following the rules in ImageGifDispose.
                    byte _b = ImageGifDispose(origLB, origAA, origAB);
                    byte _g = ImageGifDispose(origLG, origAA, origAG);
                    byte _r = ImageGifDispose(origLR, origAA, origAR);
                    // The composite stores the blended colour with alpha forced to 255, so the
                    // next frame blends over exactly what was just produced.
                    TempBuff[j0] = _b;
                    TempBuff[j0 + 1] = _g;
                    TempBuff[j0 + 2] = _r;
                    TempBuff[j0 + 3] = 255;
                    // Uses the same 5-6-5, high-byte-first packing as ARGB888toMIX565 but without
                    // the white blend, because alpha was already applied during compositing.
                    byte _lsb = (byte)(_b >> 3);
                    byte _cb = (byte)(_g >> 2);
                    ushort pixel = (ushort)((((byte)(_r >> 3)) << 11) + (_cb << 5) + _lsb);
                    byte h = (byte)(pixel >> 8);
                    byte l = (byte)pixel;
                    Pic_16Bits[z] = h;
                    Pic_16Bits[z + 1] = l;
                    z += 2;
                }
            }
            return Pic_16Bits;
        }

        /// <summary>
        /// 把Bitmap进一步做成BitmapSource
        /// </summary>
        public static BitmapSource GetBitmapSource(Bitmap bmp)
        {
            // Round-trips through an in-memory PNG. BitmapCacheOption.OnLoad makes Create decode
            // the frame fully at once, which is needed because the stream is disposed when the
            // using block ends.
            BitmapFrame result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                bmp.Save(stream, ImageFormat.Png);
                result = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            return result;
        }

        public static System.Drawing.Bitmap ToBitmap(BitmapSource source)
        {
            // A null source gives a null bitmap.
            if (source == null) return null;

            // new Bitmap(width, height) is 32-bit ARGB with a row stride of width × 4. This
            // matches the width × 4 stride BitmapImageToByteArray uses, so the pixel buffer can be
            // copied into the locked bits in one block.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(source.PixelWidth, source.PixelHeight);
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size);
            BitmapData bitmapData = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
            IntPtr intPtr = bitmapData.Scan0;
            byte[] buf = BitmapImageToByteArray(source);
            Marshal.Copy(buf, 0, intPtr, buf.Length);
            bmp.UnlockBits(bitmapData);
            return bmp;
        }

        public static byte[] BitmapImageToByteArray(BitmapSource bmp)
        {
            // Assumes 4 bytes per pixel and no row padding, so the buffer is height × width × 4
            // bytes; a 64×128 image needs 32768.
            var height = bmp.PixelHeight;
            var stride = bmp.PixelWidth * 4;
            var pixels = new byte[height * stride];
            if (bmp.Format == PixelFormats.Bgr32 || bmp.Format == PixelFormats.Bgra32)
            {
                // Fast track - just extract the underlying pixels
                bmp.CopyPixels(pixels, stride, 0);
            }
            else
            {
                // Slow track - need to convert the BitmapImage pixel format
                new FormatConvertedBitmap(bmp, PixelFormats.Bgr32, null, 0).CopyPixels(pixels, stride, 0);
            }
            return pixels;
        }

        /// <summary>
        /// 改动Bitmap大小
        /// </summary>
        public System.Drawing.Bitmap Resize(System.Drawing.Bitmap input, int targetWidth, int targetHeight)
        {
            // Draws the whole input into a new targetWidth×targetHeight bitmap with default
            // interpolation. Any exception shows a message box and returns null, so callers must
            // handle null.
            try
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(targetWidth, targetHeight);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                g.InterpolationMode = InterpolationMode.Default;
                g.DrawImage(input, new System.Drawing.Rectangle(0, 0, targetWidth, targetHeight), new System.Drawing.Rectangle(0, 0, input.Width, input.Height), System.Drawing.GraphicsUnit.Pixel);
                g.Dispose();
                return bitmap;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("Resize出错：" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 获取ARGB888数据
        /// </summary>
        public static byte[] getByteStreamFromBitmap(int width, int height, int channel, System.Drawing.Bitmap img)
        {
            // Copies the locked pixel rows and drops the padding at the end of each row, so the
            // result is tightly packed width × height × channel bytes. channel must equal the
            // bitmap's bytes per pixel, or the rows are read at the wrong positions.
            byte[] tmpImg = new byte[width * height * channel];
            BitmapData bitmapData = img.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, img.PixelFormat);
            int stride = bitmapData.Stride;
            // offset is the padding per row. It is 0 for 32-bit pixels, while a 3-byte format 5
            // pixels wide has a stride of 16 and 15 used bytes, giving an offset of 1.
            int offset = stride - width * channel;
            byte[] pixelValues = new byte[stride * height];
            Marshal.Copy(bitmapData.Scan0, pixelValues, 0, pixelValues.Length);
            img.UnlockBits(bitmapData);
            int indexPixel = 0, indexTemp = 0;
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width * channel; col++, indexPixel++)
                {
                    tmpImg[indexTemp++] = pixelValues[indexPixel];
                }
                // Skips the padding bytes before starting the next row.
                indexPixel += offset;
            }
            return tmpImg;
        }

        /// <summary>
        /// 检测文件类型
        /// </summary>
        public static FileExtension CheckTextFile(string fileName)
        {
            // The stream is opened outside the try, so a missing or locked file throws to the
            // caller instead of producing VALIDFILE.
            FileStream filestream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(filestream);

            string fileclass = string.Empty;
            try
            {
                // The first two bytes are appended as decimal text, so bytes 12 and 34 give
                // "1234". A file shorter than two bytes throws in ReadByte, reaches the outer
                // catch, shows the exception and returns VALIDFILE.
                byte buffer;
                buffer = br.ReadByte();
                fileclass += buffer.ToString();
                buffer = br.ReadByte();
                fileclass += buffer.ToString();

                FileExtension val;
                try
                {
                    // Any all-digit string parses, even one that names no member, and yields an
                    // undefined FileExtension value that FormatChange sends to its default branch.
                    // The inner catch only handles strings that Enum.Parse rejects.
                    val = (FileExtension)Enum.Parse(typeof(FileExtension), fileclass);
                }
                catch
                {
                    val = FileExtension.VALIDFILE;
                }
                return val;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
                return FileExtension.VALIDFILE;
            }
            finally
            {
                // Both the stream and the reader are closed on every path, including the early
                // returns and the catch.
                if (filestream != null)
                {
                    filestream.Close();
                    filestream.Dispose();
                    br.Close();
                    br.Dispose();
                }
            }
        }

        private byte ImageGifDispose(float dst, float alpha, float src)
        {
            // Blends src over dst by alpha in three cases, then truncates the result to a byte.
            // Alpha 0 keeps dst. Alpha up to 127 gives dst − dst/alpha + src/alpha, and alpha
            // above 127 gives dst/alpha + src − src/alpha. With dst 100 and src 200, alpha 255
            // gives about 199.6, so 199. Alpha 1 gives exactly src. Alpha 127 gives 100 − 0.79 +
            // 1.57 ≈ 100.8, so 100.
            float res = 0;
            if (alpha == 0)
            {
                res = dst;
            }
            else if (alpha <= 127)
            {
                res = (float)(dst - (dst / alpha) + (src / alpha));
            }
            else if (alpha > 127)
            {
                res = (float)((dst / alpha) + src - (src / alpha));
            }
            return ((byte)res);
        }

        private ushort ListUidSort()
        {
            // Returns one more than the largest uid among the first picCount saved entries, or 1
            // when picCount is 0; uids 1, 3 and 2 give 4. Entries equal to 0xFFFF are skipped with
            // a message box, so max stays at most 0xFFFE and max + 1 always fits a ushort. If
            // every entry is 0xFFFF the result is 1.
            ushort max = 0;
            if (NavigationViewModel.Instance.picListIO.picCount != 0)
            {
                for (int i = 0; i < NavigationViewModel.Instance.picListIO.picCount; i++)
                {
                    if (NavigationViewModel.Instance.picListIO.pic[i].uid != 0xFFFF)
                    {
                        if (max < NavigationViewModel.Instance.picListIO.pic[i].uid)
                        {
                            max = NavigationViewModel.Instance.picListIO.pic[i].uid;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("已有最大UID");
                    }
                }
            }
            else
            {
                return 0x0001;
            }
            return (ushort)(max + 1);
        }

        private void Pd_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs on any property change of the add tile and opens a file dialog that starts at
            // the desktop. Cancelling the dialog changes nothing.
            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            openFileDialog1.Filter = "图像文件|*.jpg;*.jpeg;*.gif;*.bmp;*.png";
            if (openFileDialog1.ShowDialog() == true)
            {
                // IsPicTrans goes true before conversion. If FormatChange returns null it goes
                // back to false, which restores EnabledLevel, and the method returns before any
                // list or device change.
                IsPicTrans = true;
                // Frames are converted to 64×128 without rotation. The out argument writes
                // straight into the picType field behind PicType.
                PicData = FormatChange(openFileDialog1.FileName, false, 64, 128, false, out picType);
                if (PicData == null)
                {
                    IsPicTrans = false;
                    return;
                }
                // A 64×128 frame at 2 bytes per pixel is 64 × 128 × 2 = 16384 bytes. Any other
                // length only shows a warning, and processing continues.
                if (PicData[0].Length % 16384 != 0)
                {
                    System.Windows.MessageBox.Show("数组长度有问题");
                }
                // Packet sizing uses only the first frame's length, and Pic_SendData applies it to
                // every frame. With 16384 bytes this gives 273 packets and a remainder of 4, and
                // the increment below raises the count to 274 with a 4-byte last packet.
                PerPicPackCnt = (ushort)(PicData[0].Length / 60);
                RemainDataSize = (byte)(PicData[0].Length % 60);
                IsHead = 0x01;
                if (PicCnt == 1)
                {
                    IsEnd = 0x01;
                }
                else
                {
                    IsEnd = 0x00;
                }
                CurPicCnt = 0;
                if (RemainDataSize != 0)
                {
                    PerPicPackCnt++;
                }
                // The new picture gets the next free uid from the saved entries, and that uid is
                // sent in the header record.
                PicUID = ListUidSort();

                string path = openFileDialog1.FileName;
                // The thumbnail is built from a full in-memory read, as in OPEN, and inserted
                // before the add tile so the add tile stays last.
                using (FileStream FileStreamReadXls = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    BinaryReader binReader = new BinaryReader(FileStreamReadXls);
                    FileInfo f = new FileInfo(path);
                    byte[] bytes2 = binReader.ReadBytes((int)f.Length);
                    binReader.Close();
                    BitmapImage bimPic = new BitmapImage();
                    bimPic.BeginInit();
                    bimPic.StreamSource = new MemoryStream(bytes2);
                    bimPic.EndInit();
                    bimPic.CacheOption = BitmapCacheOption.OnLoad;
                    PicData pd = new PicData(PicUID, System.Windows.Media.Brushes.DarkViolet, bimPic, 0, 0, path, true);
                    pd.PropertyChanged += PicDel;
                    PicList.Insert(PicList.Count - 1, pd);
                }

                // Queues a PIC_CNT command carrying the new PicCnt through the hidDev ring.
                Pic_SendCMD(MASTER_CMD.PIC_CNT);

            }
        }

        /// <summary>
        /// 删除一张图片
        /// </summary>
        public void PicDel(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs on any property change of a picture tile and asks for confirmation first. On
            // Yes with a connected device, a delete record carrying the tile's PicUID in bytes 10
            // and 11, low byte first, is queued. The tile is then removed from PicList whether or
            // not a device is connected, and the calling thread is blocked for one second.
            if (System.Windows.MessageBox.Show("是否删除本张图片?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                // Lowers EnabledLevel through IsPicTrans before the delete record is queued.
                IsPicTrans = true;
                if (NavigationViewModel.Instance.conn_index != -1)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x20;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x17;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)((sender as PicData).PicUID);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)((sender as PicData).PicUID >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
                PicList.Remove((sender as PicData));
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// While a device is connected, each call queues one header record. Bytes 0 and 1 are
        /// fixed, then come 4 PicType, 5 IsHead, 6 IsEnd, 7–8 PerPicPackCnt, 9 RemainDataSize,
        /// 10–11 PicUID and 12–13 GifDelay. Every 16-bit field is stored low byte first, so 274
        /// packets give byte 7 = 0x12 and byte 8 = 0x01.
        /// </summary>
        public override void PageThread_Proc()
        {
            /* 
             * PicData[PicCnt][] 指图片总数量，第二维度指图片大小+压缩信息位
             * PicCnt：指配置图片总数量
             */
            /* 1.发送头部信息 */
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x20;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = PicType;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = IsHead;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = IsEnd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(PerPicPackCnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(PerPicPackCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = RemainDataSize;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(PicUID);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(PicUID >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)GifDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(GifDelay >> 8);
                // writeAddr selects the row of sendBuf.data to fill. Incrementing it and then
                // taking modulo 512 treats the buffer as a 512-row ring, so row 511 is followed by
                // row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        public void Pic_SendData(int picPackIndex, int pack_cnt)
        {
            /* 
            * PicData[PicCnt][] 指图片总数量，第二维度指图片大小+压缩信息位
               * PicPackCnt：每张图片压缩后按60字节分包的数量
               * PicCnt：指配置图片总数量
            */
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                /* 2.发送内容 */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[0] = 0x20;
                // Bytes 1–2 carry the packet index, low byte first, and data starts at byte 3 from
                // frame offset pack_cnt × 60.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[1] = (byte)pack_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[2] = (byte)(pack_cnt >> 8);
                int j = 3;
                // Packets before the last carry a full 60 bytes. The last packet (pack_cnt ≥
                // PerPicPackCnt − 1) carries RemainDataSize bytes, or 60 when the remainder is 0.
                // With 274 packets and a remainder of 4, packet 273 copies frame bytes
                // 16380–16383. A 120-byte frame has 2 packets, and packet 1 copies bytes 60–119.
                if (pack_cnt < (PerPicPackCnt - 1))
                {
                    for (int i = pack_cnt * 60; i < (pack_cnt * 60) + 60; i++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[j] = PicData[picPackIndex][i];
                        j++;
                    }
                }
                else
                {
                    if (remainDataSize == 0x00)
                    {
                        for (int i = pack_cnt * 60; i < (pack_cnt * 60) + 60; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[j] = PicData[picPackIndex][i];
                            j++;
                        }
                    }
                    else
                    {
                        for (int i = pack_cnt * 60; i < (pack_cnt * 60) + remainDataSize; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf[j] = PicData[picPackIndex][i];
                            j++;
                        }
                    }
                }
                // The filled picDev.sendBuf is handed to IAP_SendData, unlike the other records,
                // which are queued into the hidDev ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.IAP_SendData(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].picDev.sendBuf);
            }
        }

        /// <summary>
        /// Queues a record with the command code m in byte 1 and PicCnt in bytes 2–3, low byte
        /// first, so PicCnt 300 gives 0x2C then 0x01. Nothing is queued when conn_index is -1.
        /// </summary>
        public void Pic_SendCMD(MASTER_CMD m)
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x20;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)m;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PicCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(PicCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Queues the configuration record with IsFixed in byte 2 and LoopDelay in byte 3, both
        /// read back from NavigationViewModel.Instance.pic_cfg. The IsFixed and LoopDelay setters
        /// call it whenever a value changes.
        /// </summary>
        public void Pic_SendCFG()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x20;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x12;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = IsFixed;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = LoopDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Reads the frame delay from GDI+ property 0x5100, which holds one 4-byte value per frame
        /// in hundredths of a second. The result is multiplied by 10 to give milliseconds, so a
        /// stored 5 returns 50. Single-frame images return 0.
        /// </summary>
        public ushort GIF_GetDelay(string sfile)
        {
            ushort Delay = 0;
            using (FileStream fileStream = new FileStream(sfile, FileMode.Open, FileAccess.Read))
            {
                //根据文件流，创建Image 对象  
                using (Image image = Image.FromStream(fileStream, false, false))
                {
                    //初始化FrameDimension 对象  
                    FrameDimension frameDimension = new FrameDimension(image.FrameDimensionsList[0]);
                    //获取Frame数  
                    int frameCount = image.GetFrameCount(frameDimension);
                    //非多帧gif  
                    if (frameCount <= 1) return 0;
                    //是否获取到Delay(延时) 属性  
                    bool haveDelay = false;
                    //以第一帧为起始位置开始遍历，GIF中记录Delay(延时时间)属性是0x5100  
                    for (int iFrame = 0; (!haveDelay && iFrame < frameCount); iFrame++)
                    {
                        // The loop stops at the first frame whose property list contains 0x5100
                        // and reads that property's value at offset iFrame × 4. The delay of that
                        // one frame is returned for the whole GIF. The product is cast to ushort,
                        // so a stored delay above 6553 wraps.
                        image.SelectActiveFrame(frameDimension, iFrame);
                        //遍历Property属性，找到记录Delay属性的Property，GIF中记录Delay(或者说每帧的持续时间是0x5100)  
                        for (int j = 0; j < image.PropertyIdList.Length; j++)
                        {
                            //记录帧持续时间的Property为：0x5100  
                            if ((int)image.PropertyIdList.GetValue(j) == 0x5100)
                            {
                                //在PropertyItems属性获取指定帧的Property  
                                PropertyItem pItem = (PropertyItem)image.PropertyItems.GetValue(j);
                                //计算帧持续时间  
                                Delay = (ushort)(BitConverter.ToInt32(new byte[] { pItem.Value[iFrame * 4],
                            pItem.Value[1 + iFrame * 4], pItem.Value[2 + iFrame * 4], pItem.Value[3 + iFrame * 4] }, 0) * 10);
                                haveDelay = true;
                                break;
                            }
                        }
                    }
                    image.Dispose();
                }
            }
            return Delay;
        }

        /// <summary>
        /// Each value is compared with the digit string CheckTextFile builds from the decimal forms
        /// of a file's first two bytes. VALIDFILE is what that method returns when reading or
        /// parsing fails.
        /// </summary>
        public enum FileExtension
        {
            BMP = 6677,
            JPG = 255216,
            GIF = 7173,
            PNG = 13780,
            VALIDFILE = 9999999,
        }
    }
}
