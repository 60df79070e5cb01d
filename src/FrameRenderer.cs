/*
 * Steps through the frames of a multi-frame image along its first frame dimension, one frame per
 * call, and wraps back to the first frame after the last. Each call returns a new bitmap of that
 * frame drawn over black.
 */
using System.Drawing;
using System.Drawing.Imaging;

internal class FrameRenderer
{
    private Image image;
    private FrameDimension frameDimension;
    private int frameCount;
    private int currentFrame;

    internal static FrameRenderer Create(Image image)
    {
        return new FrameRenderer(image);
    }

    private FrameRenderer(Image image)
    {
        this.image = image;
        // Starts at -1 so that the first call's increment selects frame 0.
        currentFrame = -1;
        frameDimension = new FrameDimension(image.FrameDimensionsList[0]);
        frameCount = image.GetFrameCount(frameDimension);
    }

    internal Image RenderCurrentFrame()
    {
        currentFrame++;
        // Wraps the index, so with 3 frames successive calls select 0, 1, 2, 0, 1.
        if (currentFrame >= frameCount || currentFrame < 0)
        {
            currentFrame = 0;
        }
        image.SelectActiveFrame(frameDimension, currentFrame);

        Bitmap frame = new Bitmap(image.Width, image.Height);
        using (Graphics graphics = Graphics.FromImage(frame))
        {
            // The black fill shows through any transparent pixels of the frame.
            graphics.FillRectangle(Brushes.Black, 0, 0, frame.Width, frame.Height);
            graphics.DrawImageUnscaled(image, 0, 0);
        }
        return frame;
    }
}
