/*
 * Decoration layer whose image is read from the file named by ImageName. It cannot be selected
 * because its CanSelect setter discards assignments, and it reports a fixed layer level of 4.
 */
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using System;
using System.IO;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class B2BFrameItem : Base.BaseDecorationItem
    {
        public override bool CanSelect
        {
            get => false;
            set { }
        }

        public override int LayerLevel => 4;

        public override bool DeleteOldLayer => true;

        protected override bool IsReflectViewRectToOriginalRect => false;

        public B2BFrameItem() : base()
        {
        }

        public override Stream LoadImage()
        {
            try
            {
                return FileEx.ReadFile(ImageName);
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                // Rethrowing with a bare throw keeps the original stack trace after the error is
                // logged.
                throw;
            }
        }

    }
}
