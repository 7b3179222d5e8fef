/*
 * A decoration layer that cannot be selected, sits on layer level 2, asks for its old layer to be
 * removed and reads its image from the file named by ImageName.
 */
using SkiaSharp;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using System;
using System.IO;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.Decoration
{
    public class B2BFrameItem : DecorationItem
    {
        public override bool CanSelect { get => false; set { } }

        public override int LayerLevel { get => 2; }

        public override bool DeleteOldLayer { get => true; }

        protected  override bool IsReflectViewRectToOriginalRect { get => false; }

        public override Stream LoadImage()
        {
            try
            {
                return FileEx.ReadFile(ImageName);
            }
            catch (Exception e)
            {
                // The failure is logged and rethrown unchanged, so callers still receive the
                // original exception.
                DebugLog.Error(this, e);
                throw;
            }
        }
    }
}
