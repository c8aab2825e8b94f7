#include "unity.h"

void setUp(void) {}
void tearDown(void) {}

void test_AddsPositives(void) { TEST_ASSERT_EQUAL_INT(5, 2 + 3); }
void test_AddsNegatives(void) { TEST_ASSERT_EQUAL_INT(-5, -2 + -3); }
