/*
 * Produces a captcha: a random code drawn over a hatched 130 by 80 image, returned as a base64 GIF
 * in one CaptchaResponse together with the code itself. GetCaptcha builds the picture and the
 * code, and ToBase64String encodes the finished bitmap. The endpoint carries no [Authorize]. Any
 * exception during drawing or encoding comes back as ClientMessage with IsSuccess false.
 */
using HighriseAPI.Helpers;
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;

namespace HighriseAPI.Controllers
{
    [Route("[controller]/[action]")]
    [ApiController]

    public class HighriseCaptchaController : ControllerBase
    {

        [HttpGet]
        public CaptchaResponse GetCaptcha(int? CaptchaType)
        {
            // A missing CaptchaType falls back to 0, which selects the decimal code below.
            CaptchaType = CaptchaType ?? 0;
            CaptchaResponse response = new CaptchaResponse();
            try
            {
                using var bmp = new Bitmap(130, 80);
                using var g = Graphics.FromImage(bmp);
                g.Clear(Color.White);
                var rnd = new Random();             
                g.DrawLine(Pens.Black, rnd.Next(0, 50), rnd.Next(10, 30), rnd.Next(0, 200), rnd.Next(0, 50));
                g.DrawRectangle(Pens.Blue, rnd.Next(0,20), rnd.Next(0, 20), rnd.Next(50, 80), rnd.Next(0, 20));
                g.DrawLine(Pens.Blue, rnd.Next(0, 20), rnd.Next(10, 50), rnd.Next(100, 200), rnd.Next(0, 80));
                Brush b = null;
                var styles = new[] { HatchStyle.BackwardDiagonal, HatchStyle.Cross, HatchStyle.DashedDownwardDiagonal, HatchStyle.DashedHorizontal, HatchStyle.DashedUpwardDiagonal, HatchStyle.DashedVertical, HatchStyle.DiagonalBrick, HatchStyle.DiagonalCross, HatchStyle.Divot, HatchStyle.DottedDiamond, HatchStyle.DottedGrid, HatchStyle.ForwardDiagonal, HatchStyle.Horizontal, HatchStyle.HorizontalBrick, HatchStyle.LargeCheckerBoard, HatchStyle.LargeConfetti, HatchStyle.LargeGrid, HatchStyle.LightDownwardDiagonal, HatchStyle.LightHorizontal };
                RectangleF rec = new RectangleF(0f, 0, 300f, 300f);
                // styles.Length - 3 is 16, so only the first 16 of the 19 hatch styles can be
                // chosen. Each colour channel falls in 100–254 because Next excludes its upper
                // bound. The 300 by 300 rectangle is larger than the bitmap, so the fill reaches
                // every pixel.
                b = new HatchBrush(styles[rnd.Next(styles.Length - 3)], Color.FromArgb(rnd.Next(100, 255), rnd.Next(100, 255), rnd.Next(100, 255)), Color.White);

                g.FillRectangle(b, rec);
                b.Dispose();
                // Type 1 formats a value in 1000000–9999998 as uppercase hex, which gives five or
                // six characters (1000000 is F4240). Any other type gives a six-digit decimal code
                // in 100000–999998.
                string strID = CaptchaType == 1 ? string.Format("{0:X}", RandomNumberGenerator.GetInt32(1000000, 9999999)) : RandomNumberGenerator.GetInt32(100000, 999999).ToString();

                using var font = new Font("Courier New", 18, FontStyle.Bold);
                // The code is drawn in black at (20, 20), on top of the hatch fill.
                g.DrawString(strID, font, Brushes.Black, 20, 20);

                CaptchaEntity captchaEntity = new CaptchaEntity();
                var lstCaptcha = new List<CaptchaEntity>();
                captchaEntity.CaptchaCode = strID;
                captchaEntity.CaptchaBase64string = ToBase64String(bmp, ImageFormat.Gif);
                lstCaptcha.Add(captchaEntity);
                response.lstCaptcha = lstCaptcha;
                response.IsSuccess = true;
            }
            catch (Exception ex)
            {
                response.ClientMessage = ex.Message;
                response.IsSuccess = false;
            }
            return response;
        }
        /// <summary>
        /// [NonAction] keeps this public helper from being routed as an endpoint. The bitmap is
        /// saved to memory in the given format, and the whole buffer is returned as base64.
        /// </summary>
        [NonAction]
        public string ToBase64String(Bitmap bmp, ImageFormat imageFormat)
        {
            String strBase64String = string.Empty; ;
            MemoryStream memoryStream = new MemoryStream();
            bmp.Save(memoryStream, imageFormat);

            memoryStream.Position = 0;
            byte[] byteBuffer = memoryStream.ToArray();

            memoryStream.Close();
            strBase64String = Convert.ToBase64String(byteBuffer);
            byteBuffer = null;
            return strBase64String;
        }

      
    }
}
