/*
 * Sends an image pattern to be saved under a job and pattern name, as a Message tagged with the
 * save-pattern request ID. Pack puts the names and the image's height and width in named elements,
 * and the pattern's Data goes in the attachment. Unpack rebuilds a FlatImage from those sizes and
 * the received attachment.
 */
using System;
using System.Linq;

namespace UICommon
{
    public class SavePatternRequestMsg : Message
    {
        private string _jobName;
        private string _patternName;
        private FlatImage _pattern;
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }
        public string PatternName
        {
            get { return _patternName; }
            set { _patternName = value; }
        }
        public FlatImage Pattern
        {
            get { return _pattern; }
            set { _pattern = value; }
        }

        public SavePatternRequestMsg() : base(UIMessageIDs.SAVE_PATTERN_REQUEST_MSG_ID)
        {
            // Only the two names are passed here. Pattern has no element of its own and travels as
            // the size elements and attachment that Pack adds.
            this._jobName = AddMessageElement("JobName", _jobName);
            this._patternName = AddMessageElement("PatternName", _patternName);
        }

        // data  attachment must be set from within message
        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("PatternName", this._patternName);

            // Pattern must be set before Pack is called, since a null Pattern throws here when
            // Height is read.
            double height = Pattern.Height;
            double width = Pattern.Width;
            AddMessageElement(UIXMLTags.HEIGHT_TAG, height);
            AddMessageElement(UIXMLTags.WIDTH_TAG, width);
            this.Attachment = Pattern.Data;

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("PatternName", ref this._patternName);

            double height = 0;
            double width = 0;
            // The size is read from the elements Pack writes; a missing element leaves height or
            // width at 0.
            GetMessageElement(UIXMLTags.HEIGHT_TAG, ref height);
            GetMessageElement(UIXMLTags.WIDTH_TAG, ref width);
            // Convert.ToInt32 rounds a double to the nearest integer, and halves go to the even
            // neighbour: 2.5 gives 2 and 3.5 gives 4.
            int iHeight = Convert.ToInt32(height);
            int iWidth = Convert.ToInt32(width);
            FlatImage.CalculateStride(iWidth);
            Pattern = new FlatImage(iWidth, iHeight, attachment);
        }
    }
}
