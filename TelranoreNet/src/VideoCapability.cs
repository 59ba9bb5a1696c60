/*
 * Describes one video format (size, bit depth and frame rate) and picks, from a list, the format
 * closest to a desired one. GetBestMatch scores each candidate by how many of the four fields
 * equal the desired values and writes that score into the candidate's MatchRating.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet
{
    class VideoCapability
    {
        public int Index { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int BitCount { get; set; }
        public int FrameRate { get; set; }
        public int MatchRating { get; set; }

        public override string ToString()
        {
            // Example output: "640 x 480, 24 bit, 30 max-fps".
            return String.Format("{0} x {1}, {2} bit, {3} max-fps", Width, Height, BitCount, FrameRate);
        }

        /// <summary>
        /// Returns null for an empty list. A higher score always replaces the current best. On an
        /// equal score, a lower frame rate replaces it, and then a bit count lower than that of the
        /// best at that point does too. Example: best C has 30 fps and 16 bit, and D ties with 15
        /// fps and 24 bit; D wins on frame rate, and the bit-count check then compares D with
        /// itself.
        /// </summary>
        public static VideoCapability GetBestMatch(List<VideoCapability> videoCapabilities,
            VideoCapability desiredVideoCapability)
        {
            VideoCapability bestMatch = null;
            foreach (VideoCapability videoCapability in videoCapabilities)
            {
                videoCapability.MatchRating = 0;
                if (videoCapability.Width == desiredVideoCapability.Width)
                {
                    videoCapability.MatchRating++;
                }
                if (videoCapability.Height == desiredVideoCapability.Height)
                {
                    videoCapability.MatchRating++;
                }
                if (videoCapability.BitCount == desiredVideoCapability.BitCount)
                {
                    videoCapability.MatchRating++;
                }
                if (videoCapability.FrameRate == desiredVideoCapability.FrameRate)
                {
                    videoCapability.MatchRating++;
                }
                if (bestMatch == null || videoCapability.MatchRating > bestMatch.MatchRating)
                {
                    bestMatch = videoCapability;
                }
                else if (videoCapability.MatchRating == bestMatch.MatchRating)
                {
                    // If they are equally match-rated, take less CPU intensive capability (i.e. smallest bit count, least frame rate)
                    if (videoCapability.FrameRate < bestMatch.FrameRate)
                    {
                        bestMatch = videoCapability;
                    }
                    if (videoCapability.BitCount < bestMatch.BitCount)
                    {
                        bestMatch = videoCapability;
                    }
                }
            }
            return bestMatch;
        }
    }
}
