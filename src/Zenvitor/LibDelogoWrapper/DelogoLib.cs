using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Zenvitor.LibDelogoWrapper
{
    using LPARAM = IntPtr;

    public static class DelogoLib
    {        
        /// <summary>
        /// DLL引入函数声明。
        /// </summary>
        [DllImport(@"LibDelogo.dll", EntryPoint = "WXDelogosRGBA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 WXDelogosRGBA(LPARAM dst, LPARAM src, Int32 width, Int32 height, Int32[,] logo_rectangles, Int32 nb_rects);
        //注： dst 指向由用户分配的内存块，存储去水印后的 RGB 图像数据， src是待去水印的 RGB 图像数据，width 和 height 是图像宽和高，logo_rectangles 为长宽 4 的水印区域，nb_rects 为水印矩形个数。

        [DllImport(@"LibDelogo.dll", EntryPoint = "WXDelogos", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 WXDelogos(LPARAM dst, LPARAM dst_linesize, LPARAM src, LPARAM src_linesize, Int32 w, Int32 h, Int32 pix_fmt, Int32[,] logo_rectangles, Int32 nb_rects, Int32 band, Int32 show);
        //注： dst <指向由用户控制的内存块，存储去水印后的 YUV 4：2：0 图像> dst_linesize <去水印图像数据的行大小> src <待去水印图像数据> src_linesize <去水印图像数据的行大小> w <图像宽度> h <图像高度> pix_fmt <图像像素格式，为 AVPixelFormat 类型，可为AV_PIX_FMT_YUV420P 或 AV_PIX_FMT_NV12>  logo_rectangles <为长宽 4 的水印区域> nb_rects <水印区域矩形个数> band <水印边缘模糊值，0 表示无模糊边界>  show <去水印区域标识>

        [DllImport(@"LibDelogo.dll", EntryPoint = "WXDelogosScaleYUV", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 WXDelogosScaleYUV(LPARAM src, Int32 in_width, Int32 in_height, LPARAM dst, Int32 out_width, Int32 out_height, Int32[,] logo_rectangles, Int32 nb_rects);
        //注： src <待缩放YUV图像数据>  in_width <原始图像的宽>  in_height <原始图像的高>  dst <目的图像数据> out_width <目的图像的宽> out_height <目的图像的高>  logo_rectangles <水印区域>  nb_rects <水印区域数>

        [DllImport(@"LibDelogo.dll", EntryPoint = "WXDelogosRGBAMask", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 WXDelogosRGBAMask(LPARAM dst, LPARAM src, LPARAM mask, Int32 mask_stride, Int32 width, Int32 height);
        //注： dst <去除水印后的结果图像数据> src <待去水印的原始图像数据> mask <水印mask数据> mask_stride <数据一行像素个数，即scan0值> width <图像的宽> height <图像的高>
        /// <summary>
        /// 使用libdelogo中的函数进行图片水印擦除
        /// </summary>
        /// <param name="bmp">原始图片</param>
        /// <param name="rects">擦除水印的矩形区域</param>
        /// <returns>返回消除水印图片</returns>
        public static Bitmap DelogoImage(Bitmap bmp, Int32[,] rects, out string errorMessage)
        {
#pragma warning disable CA1806 // Do not ignore method results
            errorMessage = "";
            if (bmp == null) return bmp;

            Bitmap result = new Bitmap(bmp);

            //获取图片
            if (rects.Length > 0)
            {
                BitmapData dataBitmap = result.LockBits(
                    new Rectangle(Point.Empty, result.Size), //LockBits的参数二被处理的矩形区域，若空表示整个图片  
                    ImageLockMode.ReadWrite, //参数三指定图片是读还是写，这里原地读写  
                    result.PixelFormat); //参数四指定图片的像素格式  
                try
                {
                    //注【dataBitmap.Scan0,dataBitmap.Scan0】 dst\src指向由用户分配的内存块，存储去水印后的 RGB图像数据
                    WXDelogosRGBA(dataBitmap.Scan0, dataBitmap.Scan0, result.Width, result.Height, rects, rects.GetUpperBound(0) + 1);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
                finally
                {
                    result.UnlockBits(dataBitmap);//解锁位图  
                }
            }

            return result;
#pragma warning restore CA1806 // Do not ignore method results
        }

        public static Bitmap DelogoImage(Bitmap bmp, Bitmap mask, out string errorMessage)
        {
#pragma warning disable CA1806 // Do not ignore method results
            errorMessage = "";
            if (bmp == null || mask == null) return bmp;

            Bitmap result = new Bitmap(bmp);

            //获取图片
            BitmapData dataOriginal = result.LockBits(
                new Rectangle(Point.Empty, result.Size), //LockBits的参数二被处理的矩形区域，若空表示整个图片  
                ImageLockMode.ReadWrite, //参数三指定图片是读还是写，这里原地读写  
                result.PixelFormat); //参数四指定图片的像素格式  

            BitmapData dataMask = mask.LockBits(
                new Rectangle(Point.Empty, mask.Size), //LockBits的参数二被处理的矩形区域，若空表示整个图片  
                ImageLockMode.ReadOnly, //参数三指定图片是读还是写，这里只读不写  
                PixelFormat.Format32bppArgb); //The mask is read as 32-bit pixels and handed on as one byte (blue) a pixel
            var maskPixels = new int[mask.Width * mask.Height];
            Marshal.Copy(dataMask.Scan0, maskPixels, 0, maskPixels.Length);
            var maskBytes = GCHandle.Alloc(Array.ConvertAll(maskPixels, p => (byte)p), GCHandleType.Pinned);

            try
            {
                //注【dataOriginal.Scan0,dataOriginal.Scan0】 dst\src指向由用户分配的内存块，存储去水印后的 RGB图像数据
                WXDelogosRGBAMask(dataOriginal.Scan0, dataOriginal.Scan0, maskBytes.AddrOfPinnedObject(), mask.Width, result.Width, result.Height);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                result.UnlockBits(dataOriginal);//解锁位图  
                mask.UnlockBits(dataMask);
                maskBytes.Free();
            }

            return result;
#pragma warning restore CA1806 // Do not ignore method results
        }
    }
}
