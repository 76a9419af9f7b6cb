// norraRia.easyMarker.NativeProcessing: the image work behind the plug-in's DllImports. Finds
// circles and lines (CAL_*), squares (SQ_*) and stars (ST_*) in a 24-bit BGR picture, keeps the
// last results in a storage made by InitMemStorage, and draws what it found into the picture.
#include <opencv2/core.hpp>
#include <opencv2/imgproc.hpp>
#include <algorithm>
#include <cmath>
#include <vector>

struct RawImageInfo
{
    int width;
    int height;
    int stride;
    int channels;
    unsigned char* data;
};

struct cvCircleInfo
{
    int centerX;
    int centerY;
    int radius;
};

struct cvLineInfo
{
    int x1;
    int y1;
    int x2;
    int y2;
};

struct cvRectInfo
{
    int pt0_x;
    int pt0_y;
    int pt1_x;
    int pt1_y;
    int pt2_x;
    int pt2_y;
    int pt3_x;
    int pt3_y;
};

struct MemStorage
{
    std::vector<cvCircleInfo> circles;
    std::vector<cvLineInfo> lines;
    std::vector<cvRectInfo> rects;
    std::vector<cvCircleInfo> stars;
};

static MemStorage* storage = nullptr;

// Wraps the caller's pixels without copying, so drawing changes the caller's picture.
static bool wrapImage(const RawImageInfo* info, cv::Mat& img)
{
    if (storage == nullptr || info == nullptr || info->data == nullptr || info->channels != 3 ||
        info->width <= 0 || info->height <= 0)
        return false;
    img = cv::Mat(info->height, info->width, CV_8UC3, info->data, info->stride);
    return true;
}

// Dark marks on light paper become white on black.
static cv::Mat binaryImage(const cv::Mat& img)
{
    cv::Mat gray, bin;
    cv::cvtColor(img, gray, cv::COLOR_BGR2GRAY);
    cv::threshold(gray, bin, 0, 255, cv::THRESH_BINARY_INV | cv::THRESH_OTSU);
    return bin;
}

static void drawContoursImage(cv::Mat& img, const std::vector<std::vector<cv::Point>>& contours)
{
    img.setTo(cv::Scalar::all(0));
    cv::drawContours(img, contours, -1, cv::Scalar::all(255), 1);
}

extern "C" {

int InitMemStorage()
{
    if (storage == nullptr)
        storage = new MemStorage();
    return 1;
}

int ReleaseMemStorage()
{
    delete storage;
    storage = nullptr;
    return 1;
}

int CAL_ProcessImage(int lineThreshold, int minLineLen, int maxLineGap, RawImageInfo* imgInfo, int* numCircles, int* numLines)
{
    cv::Mat img;
    if (!wrapImage(imgInfo, img))
        return 0;

    cv::Mat gray, blurred, edges;
    cv::cvtColor(img, gray, cv::COLOR_BGR2GRAY);
    cv::GaussianBlur(gray, blurred, cv::Size(9, 9), 2);

    std::vector<cv::Vec3f> circles;
    cv::HoughCircles(blurred, circles, cv::HOUGH_GRADIENT, 1, std::max(gray.rows, gray.cols) / 8.0, 100, 40);

    std::vector<cv::Vec4i> lines;
    cv::Canny(gray, edges, 50, 150);
    cv::HoughLinesP(edges, lines, 1, CV_PI / 180, std::max(1, lineThreshold), minLineLen, maxLineGap);

    storage->circles.clear();
    for (const cv::Vec3f& c : circles)
    {
        storage->circles.push_back({ cvRound(c[0]), cvRound(c[1]), cvRound(c[2]) });
        cv::circle(img, cv::Point(cvRound(c[0]), cvRound(c[1])), cvRound(c[2]), cv::Scalar(0, 255, 0), 2);
    }
    storage->lines.clear();
    for (const cv::Vec4i& l : lines)
    {
        storage->lines.push_back({ l[0], l[1], l[2], l[3] });
        cv::line(img, cv::Point(l[0], l[1]), cv::Point(l[2], l[3]), cv::Scalar(0, 0, 255), 2);
    }

    *numCircles = (int)storage->circles.size();
    *numLines = (int)storage->lines.size();
    return 1;
}

int CAL_GetCurrentData(cvCircleInfo* circles, cvLineInfo* lines)
{
    if (storage == nullptr)
        return 0;
    std::copy(storage->circles.begin(), storage->circles.end(), circles);
    std::copy(storage->lines.begin(), storage->lines.end(), lines);
    return 1;
}

// Largest |cos| of the corner angles of a quadrilateral; near 0 for right angles.
static double maxCornerCosine(const std::vector<cv::Point>& q)
{
    double maxCos = 0.0;
    for (int i = 0; i < 4; i++)
    {
        cv::Point2d a = q[(i + 3) % 4] - q[i];
        cv::Point2d b = q[(i + 1) % 4] - q[i];
        double cosine = std::fabs(a.dot(b) / (std::sqrt(a.dot(a) * b.dot(b)) + 1e-10));
        maxCos = std::max(maxCos, cosine);
    }
    return maxCos;
}

int SQ_ProcessImage(RawImageInfo* imgInfo, int getContoursImage, int drawContours, int* squares)
{
    cv::Mat img;
    if (!wrapImage(imgInfo, img))
        return 0;

    // Every boundary, outer and hole alike: an outlined square gives two nested ones.
    std::vector<std::vector<cv::Point>> contours;
    cv::findContours(binaryImage(img), contours, cv::RETR_LIST, cv::CHAIN_APPROX_SIMPLE);

    std::vector<std::vector<cv::Point>> found;
    for (const auto& contour : contours)
    {
        std::vector<cv::Point> approx;
        cv::approxPolyDP(contour, approx, cv::arcLength(contour, true) * 0.02, true);
        if (approx.size() == 4 && std::fabs(cv::contourArea(approx)) > 100 && cv::isContourConvex(approx) &&
            maxCornerCosine(approx) < 0.3)
            found.push_back(approx);
    }

    storage->rects.clear();
    for (const auto& q : found)
        storage->rects.push_back({ q[0].x, q[0].y, q[1].x, q[1].y, q[2].x, q[2].y, q[3].x, q[3].y });

    if (getContoursImage)
        drawContoursImage(img, contours);
    if (drawContours)
        cv::polylines(img, found, true, cv::Scalar(0, 255, 0), 2);

    *squares = (int)storage->rects.size();
    return 1;
}

int SQ_GetCurrentData(cvRectInfo* squares)
{
    if (storage == nullptr)
        return 0;
    std::copy(storage->rects.begin(), storage->rects.end(), squares);
    return 1;
}

int ST_ProcessImage(RawImageInfo* imgInfo, int numArmsPerStar, int getFilledStars, int getContoursImage,
                    int drawContours, int getBinaryImage, int drawDefects, int* stars)
{
    cv::Mat img;
    if (!wrapImage(imgInfo, img))
        return 0;

    cv::Mat bin = binaryImage(img);
    // Two levels: outer boundaries, and the holes inside them.
    std::vector<std::vector<cv::Point>> contours;
    std::vector<cv::Vec4i> hierarchy;
    cv::findContours(bin, contours, hierarchy, cv::RETR_CCOMP, cv::CHAIN_APPROX_SIMPLE);

    std::vector<std::vector<cv::Point>> found;
    std::vector<cv::Point> defectPoints;
    storage->stars.clear();
    for (size_t i = 0; i < contours.size(); i++)
    {
        const auto& contour = contours[i];
        bool hasHole = hierarchy[i][2] >= 0;
        if (hierarchy[i][3] >= 0 || hasHole == (getFilledStars != 0) || contour.size() < 5 ||
            std::fabs(cv::contourArea(contour)) < 100)
            continue;

        cv::Point2f center;
        float radius;
        cv::minEnclosingCircle(contour, center, radius);

        // An arm is the part between two deep convexity defects.
        std::vector<int> hull;
        std::vector<cv::Vec4i> defects;
        cv::convexHull(contour, hull, false, false);
        if (hull.size() < 3)
            continue;
        try
        {
            cv::convexityDefects(contour, hull, defects);
        }
        catch (const cv::Exception&)
        {
            continue;
        }

        std::vector<cv::Point> deep;
        for (const cv::Vec4i& d : defects)
            if (d[3] / 256.0 > radius * 0.2)
                deep.push_back(contour[d[2]]);
        if ((int)deep.size() != numArmsPerStar)
            continue;

        storage->stars.push_back({ cvRound(center.x), cvRound(center.y), cvRound(radius) });
        found.push_back(contour);
        defectPoints.insert(defectPoints.end(), deep.begin(), deep.end());
    }

    if (getBinaryImage)
        cv::cvtColor(bin, img, cv::COLOR_GRAY2BGR);
    if (getContoursImage)
        drawContoursImage(img, contours);
    if (drawContours)
        cv::drawContours(img, found, -1, cv::Scalar(0, 255, 0), 2);
    if (drawDefects)
        for (const cv::Point& p : defectPoints)
            cv::circle(img, p, 4, cv::Scalar(0, 0, 255), -1);

    *stars = (int)storage->stars.size();
    return 1;
}

int ST_GetCurrentData(cvCircleInfo* stars)
{
    if (storage == nullptr)
        return 0;
    std::copy(storage->stars.begin(), storage->stars.end(), stars);
    return 1;
}

}
